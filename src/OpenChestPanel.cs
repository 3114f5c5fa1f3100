/*
 * Reveals the rewards of an opened chest. The caller must set type and rewards before activating
 * the panel, because OnEnable reads them to set the title and background and to fill one card per
 * reward. OnBackBtn hides the panel, so the next activation builds the cards again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OpenChestPanel : MonoBehaviour
{
    public Text title;
    public Image titleBg;

    public Sprite bg1;
    public Sprite bg2;

    public ChestRewardCard[] cards;

    [HideInInspector] public List<DailyReward> rewards;
    [HideInInspector] public ChestType type;

    private void OnEnable()
    {
        // Small and medium chests share bg2, and any other type gets bg1.
        if (type == ChestType.small)
        {
            title.text = "普通宝箱";

            titleBg.sprite = bg2;
        }
        else if (ChestType.medium == type)
        {
            title.text = "高级宝箱";

            titleBg.sprite = bg2;
        }
        else
        {
            title.text = "超级宝箱";

            titleBg.sprite = bg1;
        }

        for (int i = 0; i < cards.Length; i++)
        {
            // Cards beyond the reward count are hidden, and rewards beyond the card count are not
            // shown.
            if (rewards != null && rewards.Count > i)
            {
                cards[i].gameObject.SetActive(true);
                cards[i].Init(rewards[i]);
                // Each card starts at zero scale, turned edge-on about Y, then grows over 0.2 s
                // and turns to face forward over 0.5 s. A delay of i times 0.2 s staggers the
                // cards, so the third card starts at 0.4 s.
                cards[i].transform.localScale = Vector3.zero;
                cards[i].transform.localEulerAngles = new Vector3(0, 90, 0);
                cards[i].transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetDelay(i * 0.2f)
                    .OnComplete(() => { });
                cards[i].transform.DOLocalRotate(Vector3.zero, 0.5f).SetEase(Ease.OutBack).SetDelay(i * 0.2f);
                GameObject go =
                    Instantiate(Resources.Load("Effects/Particles/CardOpeningParticles_Common")) as GameObject;
                // Parenting the particle effect to the card makes it move and scale with the card,
                // placed 15 units toward the card's local negative z.
                go.transform.SetParent(cards[i].transform);
                go.transform.localPosition = new Vector3(0, 0, -15f);
                go.transform.localRotation = Quaternion.Euler(new Vector3(-90, 180, 0));
                go.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
            }
            else
            {
                cards[i].gameObject.SetActive(false);
            }
        }
    }

    public void OnBackBtn()
    {
        gameObject.SetActive(false);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }
}
