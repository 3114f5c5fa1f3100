/*
 * Drives the weapon upgrade screen: selecting a weapon button swaps in a preview model, restyles
 * the buttons and fills the card, title, price, stat rows and upgrade-button tint from player data
 * and rarity specs. GetIndex maps a button's weapon type to one index used for both the weapons
 * and models lists, so both must share that order. An upgrade checks tokens, then coins, and on
 * success spends both, raises the level, saves and refreshes the screen; a shortfall shows a
 * rising, fading tip instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WeaponPanel : MonoBehaviour
{
    public List<Button> weaponBtns = new List<Button>();
    public List<Skill> weapons = new List<Skill>();
    public List<Transform> models = new List<Transform>();
    public VerticalLayoutGroup btnsLayout;
    public PieceCard card;
    public Text title;
    public UpgradeProperty[] properties;
    public Text upgradePrice;
    public Transform modelPos;
    public Button upgradeBtn;
    public ParticleSystem upgradeVfx;
    Transform currentModel;

    WeaponBtn selectedBtn;
    Skill selectedWeapon;
    public GameObject tipPanel;
    public Text notEnoughTip;
    void Start()
    {
        // OnEnable runs before Start on the first activation, when nothing is selected yet, so the
        // first button is selected here.
        OnWeaponBtn(weaponBtns[0].GetComponent<WeaponBtn>());
    }

    private void OnEnable()
    {
        if (selectedBtn != null)
        {
            OnWeaponBtn(selectedBtn);
        }


        LayoutRebuilder.ForceRebuildLayoutImmediate(btnsLayout.GetComponent<RectTransform>());

        for (int i = 0; i < weaponBtns.Count; i++)
        {
            WeaponBtn btn = weaponBtns[i].GetComponent<WeaponBtn>();

            Skill weapon = weapons[GetIndex(btn.type)];

            // Labels show the stored level plus one: a stored 0 reads "Lv.1".
            btn.lv.text = "Lv." + (GameData.Instance.getSkillLevel(weapon.Id) + 1).ToString();
        }

        // Reapplies the selection and rebuilds the layout once more a frame later.
        StartCoroutine(DelayRefresh());
        if (selectedWeapon != null)
        {
            Init();
        }
    }

    System.Collections.IEnumerator DelayRefresh()
    {
        yield return null;
        if (selectedBtn != null)
        {
            OnWeaponBtn(selectedBtn);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(btnsLayout.GetComponent<RectTransform>());

    }


    public void OnWeaponBtn(WeaponBtn btn)
    {
        // Reselecting the current button keeps its model and only reruns the styling and Init.
        if (selectedBtn != null && selectedBtn != btn)
        {
            selectedBtn.OnUnselected();

            if (currentModel != null)
            {
                Destroy(currentModel.gameObject);
            }
        }

        if (selectedBtn != btn)
        {
            currentModel = Instantiate(models[GetIndex(btn.type)], modelPos);
            currentModel.localPosition = Vector3.zero;
            currentModel.localEulerAngles = Vector3.zero;
            currentModel.localScale = Vector3.one;

            // Layer 5 is set on the root and every child, because changing a parent's layer does
            // not change its children.
            currentModel.gameObject.layer = 5;
            Transform[] trans = currentModel.GetComponentsInChildren<Transform>();
            foreach (Transform item in trans)
            {
                item.gameObject.layer = 5;
            }
        }

        selectedBtn = btn;
        selectedBtn.OnSelected();
        selectedWeapon = weapons[GetIndex(selectedBtn.type)];

        //刷新layout
        btnsLayout.childForceExpandHeight = !btnsLayout.childForceExpandHeight;
        LayoutRebuilder.ForceRebuildLayoutImmediate(btnsLayout.GetComponent<RectTransform>());

        //刷新附加内容
        Init();
    }

    int GetIndex(CharacterType type)
    {
        // Any type other than the two named ones maps to 2.
        if (type == CharacterType.CHARACTER_ASSAULT_RIFLE)
            return 0;
        if (type == CharacterType.CHARACTER_GRENADE_LAUNCHER)
            return 1;
        return 2;
    }

    public void Init()
    {
        card.Init(selectedWeapon);
        title.text = selectedWeapon.GetName();
        RaritySpecs spec = ListConfig<RaritySpecs, RarityIds>.getSpecs(selectedWeapon.UpgradePrices);
        int skillLv = GameData.Instance.getSkillLevel(selectedWeapon.Id);
        int price = spec.getPriceAtLevel(skillLv);

        upgradePrice.text = price.ToString();
        bool isMax = selectedWeapon.IsMaxLevel();
        bool isLocked = selectedWeapon.IsLocked();
        bool canUpgrade = selectedWeapon.CanSkillBeUpgraded();

        //property
        List<SkillUpgrade> upgrades = selectedWeapon.GetSkillUpgrades();
        for (int i = 0; i < upgrades.Count; i++)
        {
            // Only as many upgrades as there are rows are shown, and rows beyond the upgrade count
            // are left as they were.
            if (properties.Length > i)
            {
                properties[i].Init(selectedWeapon, upgrades[i]);
                properties[i].gameObject.SetActive(true);
            }
        }

        int cardCount = GameData.Instance.getTokenCount(selectedWeapon.Id);
        int cardCount_Used = spec.getRequiredTokensAtLevel(skillLv);

        // Tint only: white needs both enough tokens and enough coins, e.g. 8 tokens against 10
        // required stays gray whatever the coins.
        upgradeBtn.image.color = cardCount >= cardCount_Used ? Color.white : Color.gray;
        if (upgradeBtn.image.color == Color.white)
        {
            upgradeBtn.image.color = GameData.Instance.getCoins() >= spec.getPriceAtLevel(skillLv) ? Color.white : Color.gray;
        }
    }

    public void OnUpgradeBtn()
    {
        RaritySpecs spec = ListConfig<RaritySpecs, RarityIds>.getSpecs(selectedWeapon.UpgradePrices);
        int skillLv = GameData.Instance.getSkillLevel(selectedWeapon.Id);

        int currentNum = GameData.Instance.getTokenCount(selectedWeapon.Id);
        int pieceRequired = spec.getRequiredTokensAtLevel(skillLv);
        if (currentNum < pieceRequired)
        {
            PlayTipAnim("碎片不足", upgradePrice.transform.position);
            AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_NOT_ENOUGH_CURRENCY));
            return;
        }

        int price = spec.getPriceAtLevel(skillLv);
        // The purchase is reported before the coin check, labelled with the next displayed level:
        // a stored level 2, shown as Lv.3, reports _4.
        AnalyzeManager.inst.OnPurchase("Upgrade_" + selectedWeapon.GetName() + "_" + ( skillLv + 2) , 1, price  );
        if (price <= GameData.Instance.getCoins())
        {
            // Tokens, level and coins change together only after both checks pass.
            GameData.Instance.addTokens(selectedWeapon.Id, -spec.getRequiredTokensAtLevel(skillLv));
            GameData.Instance.increaseSkillLevel(selectedWeapon.Id, 1);
            GameData.Instance.spendCoins(price);
            GameData.Instance.SendSkillStatusEvent();

            AudioManager.Instance.playSound(SoundIds.SOUND_EPIC_CHEST_OPEN);

            // A fireworks effect is placed under this panel at the upgrade button's local x and y
            // with z at -150, then restarted with a fresh random seed so each burst gets a
            // different pattern.
            GameObject vfx = Instantiate(Resources.Load("Effects/Particles/VFX_UI_Fireworks") as GameObject, gameObject.transform);
            vfx.transform.localPosition = new Vector3(upgradeBtn.transform.localPosition.x, upgradeBtn.transform.localPosition.y, -150);
            ParticleSystem ptc = vfx.GetComponent<ParticleSystem>();
            ptc.Stop();
            ptc.useAutoRandomSeed = false;
            ptc.randomSeed = (uint)UnityEngine.Random.Range(0, int.MaxValue);
            ptc.Play();

            GameData.Instance.savePlayerData(true);
            TopNaviBar.inst.Refresh();
            Init();
            selectedBtn.lv.text = "Lv." + (GameData.Instance.getSkillLevel(selectedWeapon.Id) + 1).ToString();

            upgradeVfx.Play();
            // Reads the raised level, so this label matches the one sent with OnPurchase.
            AnalyzeManager.inst.OnPurchaseSuccess( "Upgrade_" + selectedWeapon.GetName() + "_" + (GameData.Instance.getSkillLevel(selectedWeapon.Id) + 1) , 1, price );
        }
        else
        {
            PlayTipAnim("金币不足", upgradePrice.transform.position);
            AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_NOT_ENOUGH_CURRENCY));
        }
    }



    public void OnTipBtn()
    {
        tipPanel.SetActive(true);
    }
    public void OnCloseTipBtn()
    {
        tipPanel.SetActive(false);
    }

    void PlayTipAnim(string tipContent,Vector3 pos)
    {
        notEnoughTip.text = tipContent;
        notEnoughTip.gameObject.SetActive(true);
        // Killing tweens on both the transform and the text restarts the tip cleanly when it fires
        // again within 1.5 seconds.
        DOTween.Kill(notEnoughTip.transform);
        DOTween.Kill(notEnoughTip);
        notEnoughTip.transform.position = pos;
        notEnoughTip.color = Color.white;
        // Rises 100 local units from pos while fading out over the same 1.5 seconds, then hides.
        notEnoughTip.transform.DOLocalMoveY(100, 1.5f).SetRelative().OnComplete(() =>
        {
            notEnoughTip.gameObject.SetActive(false);
        });
        notEnoughTip.DOFade(0, 1.5f);
    }
}
