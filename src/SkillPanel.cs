/*
 * Shows one selected skill with a 3D preview model, its upgrade properties and the coin price and
 * tokens needed for the next level, and performs that upgrade. Skills, models and model scales are
 * parallel lists indexed by the button's SkillType value minus one. OnSkillBtn swaps the preview
 * and selection, then Init repaints the details. OnUpgradeBtn spends tokens and coins, raises the
 * level and calls Init again so the next level's figures appear.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

using UnityEngine.AI;


using DG.Tweening;
public class SkillPanel : MonoBehaviour {
    public List<Button> skillBtns = new List<Button>();
    public VerticalLayoutGroup btnsLayout;
    public List<Skill> skills = new List<Skill>();
    /// <summary>
    /// Scale applied to modelPos for each model, in the same order as models.
    /// </summary>
    private List<float> scalesOfModel = new List<float>
    {
        2200f,
        1000f,
        400f,
        2800f,
        1700f,
        3200f,
        7000f
    };
    public List<Transform> models = new List<Transform>();
    public ScrollRect scrollRect;
    
    public PieceCard card;

    public Text title;

    public UpgradeProperty[] properties;

    public Text upgradePrice;
    
    public Transform modelPos;

    private Transform currentModel;
    
    public Button upgradeBtn;
    
    public ParticleSystem upgradeVfx;

    public GameObject tipPanel;

    public Text notEnoughTip;
    
    private SkillBtn selectedBtn;

    private Skill selectedSkill;

    void Start() {
        // selectedBtn is still null here, so OnSkillBtn instantiates the first button's model.
        OnSkillBtn(skillBtns[0].GetComponent<SkillBtn>());
        scrollRect.verticalNormalizedPosition = 1f;
    }

    void OnEnable() {
        
        // The layout is rebuilt at once so button sizes are correct in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(btnsLayout.GetComponent<RectTransform>());
        
        for(int i = 0; i < skillBtns.Count; ++i) {
            SkillBtn btn = skillBtns[i].GetComponent<SkillBtn>();
            Skill skill = skills[(int)btn.type - 1];
            // Stored levels start at 0, so level 0 is shown as Lv.1.
            btn.lv.text = $"Lv.{GameData.Instance.getSkillLevel(skill.Id) + 1}";
        }
        
        // OnEnable runs before Start on first activation, when no skill is selected yet; later
        // activations repaint the selected skill.
        if (selectedSkill != null) {
            Init();
        }
    }

    public void OnSkillBtn(SkillBtn btn){
        // Choosing a different button restores the old one's look and destroys its model; tapping
        // the selected button again keeps the model and only repaints.
        if(selectedBtn != null && selectedBtn != btn) {
            selectedBtn.OnUnselected();
            if(currentModel != null){
                Destroy(currentModel.gameObject);
            } 
        }
        
        if (selectedBtn != btn) {
            currentModel = Instantiate(models[(int)btn.type - 1], modelPos) as Transform;
            // The per-type scale goes on the parent while the model is reset to unit scale, e.g.
            // type 3 scales modelPos by 400.
            modelPos.localScale = Vector3.one * scalesOfModel[(int)btn.type - 1];
            currentModel.localPosition = Vector3.zero;
            currentModel.localEulerAngles = Vector3.zero;
            currentModel.localScale = Vector3.one;
            currentModel.gameObject.layer = LayerMask.NameToLayer("UI");
            // GetComponentsInChildren includes the root too, so every object in the model ends on
            // the UI layer.
            foreach (Transform item in currentModel.GetComponentsInChildren<Transform>()) {
                item.gameObject.layer = LayerMask.NameToLayer("UI");
            }
        }

        selectedBtn = btn;
        selectedBtn.OnSelected();
        selectedSkill = skills[(int)selectedBtn.type - 1];
        LayoutRebuilder.ForceRebuildLayoutImmediate(btnsLayout.GetComponent<RectTransform>());
        Init();
    }

    public void Init() {
        
        card.Init(selectedSkill);
        title.text = selectedSkill.GetName();
        
        RaritySpecs specs = RarityConfig.getSpecs(selectedSkill.UpgradePrices);
        // Price and token requirement both come from the rarity specs at the current stored level,
        // so after an upgrade they show the next level's figures.
        int level = GameData.Instance.getSkillLevel(selectedSkill.Id);
        
        int price = specs.getPriceAtLevel(level);
        
        upgradePrice.text = price + "";

        selectedSkill.IsMaxLevel();
        selectedSkill.IsLocked();
        selectedSkill.CanSkillBeUpgraded();

        List<SkillUpgrade> upgrades = selectedSkill.GetSkillUpgrades();
        
        // Only as many upgrades as there are property rows are shown; further upgrades are
        // skipped.
        for (int i = 0; i < upgrades.Count; ++i) {
            if(properties.Length > i){
                properties[i].Init(selectedSkill, upgrades[i]);
                properties[i].gameObject.SetActive(true);
            }
        }

        int tokens = GameData.Instance.getTokenCount(selectedSkill.Id);
        int coreTokens = specs.getRequiredTokensAtLevel(level);

        // Gray means tokens or coins fall short; only the color changes, and OnUpgradeBtn checks
        // both again.
        upgradeBtn.image.color = tokens >= coreTokens ? Color.white : Color.gray;

        if (upgradeBtn.image.color == Color.white) {
            upgradeBtn.image.color = GameData.Instance.getCoins() >= specs.getPriceAtLevel(level) ? Color.white : Color.gray;
        }
    }

    public void OnUpgradeBtn() {
        RaritySpecs specs = RarityConfig.getSpecs(selectedSkill.UpgradePrices);
        int level = GameData.Instance.getSkillLevel(selectedSkill.Id);
        
        int tokens = GameData.Instance.getTokenCount(selectedSkill.Id);
        int coreTokens = specs.getRequiredTokensAtLevel(level);

        // Tokens are checked before coins, so a player short of both sees the token tip.
        if (tokens < coreTokens) {
            PlayTipAnim("碎片不足", upgradePrice.transform.position);
            AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_NOT_ENOUGH_CURRENCY), false, 1f);
            return;
        }

        int price = specs.getPriceAtLevel(level);
        
        // Levels are stored from 0 and shown from 1, so the target shown is level + 2: upgrading
        // from stored 0 (Lv.1) logs Upgrade_Name_2.
        AnalyzeManager.inst.OnPurchase("Upgrade_" + selectedSkill.GetName() + "_" + (level + 2), 1, price);

        if(price <= GameData.Instance.getCoins()){
            // The requirement of the level being left is deducted before the level rises; the
            // success log later gets the same target number from the new level.
            GameData.Instance.addTokens(selectedSkill.Id, -specs.getRequiredTokensAtLevel(level));
            GameData.Instance.increaseSkillLevel(selectedSkill.Id, 1);
            selectedBtn.lv.text = $"Lv.{GameData.Instance.getSkillLevel(selectedSkill.Id) + 1}";
            
            GameData.Instance.spendCoins(price);
            
            GameData.Instance.SendSkillStatusEvent();
            AudioManager.Instance.playSound(SoundIds.SOUND_EPIC_CHEST_OPEN);

            // The fireworks sit at the button's local x and y with z at -150, and are reseeded so
            // each burst differs.
            GameObject vfx = Instantiate(Resources.Load("Effects/Particles/VFX_UI_Fireworks") as GameObject, this.gameObject.transform);
			vfx.transform.localPosition = new Vector3(upgradeBtn.transform.localPosition.x, upgradeBtn.transform.localPosition.y, -150);
			ParticleSystem ps = vfx.GetComponent<ParticleSystem>();
			ps.Stop();
            
			ps.useAutoRandomSeed = false;
            
			ps.randomSeed = (uint)UnityEngine.Random.Range(0, int.MaxValue);
            
			ps.Play();
			
			GameData.Instance.savePlayerData(true);
			TopNaviBar.inst.Refresh();
            
            // Init repaints price, properties and button color for the new level.
            Init();
            upgradeVfx.Play();

            
            AnalyzeManager.inst.OnPurchaseSuccess("Upgrade_" + selectedSkill.GetName() + "_" + (GameData.Instance.getSkillLevel(selectedSkill.Id) + 1), 1, price);
        } else {
            PlayTipAnim("金币不足", upgradePrice.transform.position);
            AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_NOT_ENOUGH_CURRENCY), false, 1f);
        }
    }
    
    public void OnTipBtn(){
        tipPanel.SetActive(true);
    }

    public void OnCloseTipBtn(){
        tipPanel.SetActive(false);
    }

    /// <summary>
    /// Running tweens are killed so repeated taps restart the tip, which then rises 100 local units
    /// and fades over 1.5 seconds before hiding.
    /// </summary>
    void PlayTipAnim(string tipContent, Vector3 pos) {
            notEnoughTip.text = tipContent;
            notEnoughTip.gameObject.SetActive(true);
            notEnoughTip.transform.DOKill();
            notEnoughTip.DOKill();
            notEnoughTip.transform.position = pos;
            notEnoughTip.color = Color.white;
            
            notEnoughTip.transform.DOLocalMoveY(100f, 1.5f).SetRelative(true).OnComplete(()=>{
                notEnoughTip.gameObject.SetActive(false);
            });
            notEnoughTip.DOFade(0f, 1.5f);
        }
}
