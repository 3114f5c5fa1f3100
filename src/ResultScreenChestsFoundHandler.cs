/*
 * Animates the chests-found section of the result screen. Initialize must run first: it stores the
 * list of previously found chests, shows one reward slot per entry, lights up the found ones and
 * writes the found/total footer. ShowChestsFound then scales in each chest newly found this round
 * with a sound, and raises the footer count as each animation ends. HideChests shrinks everything
 * away.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResultScreenChestsFoundHandler : MonoBehaviour
{
    public ResultScreenFoundChestReward[] AllChestRewards;
    public Text FoundChestsHeaderTextRef;
    public Text FoundChestsFooterTextRef;
    public AudioSource AudioSourceRef;
    public AudioClip ChestShowSoundClip;

    List<bool> _previouslyFoundChests = new List<bool>();
    int _numberOfTotalChests;
    int _numberOfPreviouslyFoundChests;

    public void Initialize(List<bool> activeChests)
    {
        // Keeps a reference to the caller's list rather than a copy. AllChestRewards needs at
        // least as many entries as the list.
        _previouslyFoundChests = activeChests;
        _numberOfPreviouslyFoundChests = 0;
        _numberOfTotalChests = _previouslyFoundChests.Count;

        for (int i = 0; i < AllChestRewards.Length; i++)
        {
            AllChestRewards[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < _numberOfTotalChests; i++)
        {
            AllChestRewards[i].gameObject.SetActive(true);
            AllChestRewards[i].ChestActiveImageRef.gameObject.SetActive(false);
        }

        if (FoundChestsHeaderTextRef != null)
        {
            FoundChestsHeaderTextRef.gameObject.SetActive(true);
        }
        FoundChestsFooterTextRef.gameObject.SetActive(true);

        for (int i = 0; i < _previouslyFoundChests.Count; i++)
        {
            if (_previouslyFoundChests[i])
            {
                _numberOfPreviouslyFoundChests++;
                AllChestRewards[i].GlowRef.SetActive(true);
                AllChestRewards[i].ChestActiveImageRef.gameObject.SetActive(true);
            }
            else
            {
                AllChestRewards[i].GlowRef.SetActive(false);
                AllChestRewards[i].ChestActiveImageRef.gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < _numberOfTotalChests; i++)
        {
            AllChestRewards[i].transform.localScale = Vector3.zero;
            AllChestRewards[i].transform.transform.DOScale(1, 0.5f).SetEase(DOTweenModuleUtils.SpringFunction);
        }

        // For example, [true, false, true] gives 2/3.
        FoundChestsFooterTextRef.text = string.Format("{0}/{1}", _numberOfPreviouslyFoundChests, _numberOfTotalChests);
    }

    public void ShowChestsFound(List<bool> foundInThisRound, float startDelay)
    {
        FoundChestsHeaderTextRef.gameObject.SetActive(true);
        FoundChestsFooterTextRef.gameObject.SetActive(true);
        FoundChestsFooterTextRef.text = string.Format("{0}/{1}", _numberOfPreviouslyFoundChests, _numberOfTotalChests);

        int newFoundNum = 0;
        for (int i = 0; i < _previouslyFoundChests.Count; i++)
        {
            AllChestRewards[i].gameObject.SetActive(true);
            AllChestRewards[i].GlowRef.SetActive(_previouslyFoundChests[i]);
            AllChestRewards[i].ChestActiveImageRef.gameObject.SetActive(_previouslyFoundChests[i]);

            // Only chests that were missing before and are found now get animated; newFoundNum
            // counts them in order.
            if (_previouslyFoundChests[i] == false && foundInThisRound[i])
            {
                newFoundNum += 1;

                // For the n-th new chest, the sound waits startDelay + 0.5n - 0.4 seconds of
                // scaled time, and the scale-in waits startDelay + 0.5n seconds of real time. With
                // startDelay 1, the first chest plays its sound at 1.1 and scales at 1.5, and the
                // second at 1.6 and 2.0.
                StartCoroutine(PlayChestInSoundDelayed(startDelay + ((0.5f * newFoundNum) - 1f) + 0.6f));
                ScaleInChest(i, newFoundNum, 0.5f * newFoundNum + startDelay);
            }
        }
    }

    public void HideChests()
    {
        FoundChestsHeaderTextRef.gameObject.SetActive(false);
        FoundChestsFooterTextRef.gameObject.SetActive(false);

        for (int i = 0; i < _numberOfTotalChests; i++)
        {
            AllChestRewards[i].transform.transform.DOScale(0, 0.5f).SetEase(Ease.Linear);
        }
    }

    public void ScaleInChest(int index, int newFoundCount, float delay)
    {
        StartCoroutine(scaleInItemCoroutine(index, newFoundCount, delay));
    }

    IEnumerator scaleInItemCoroutine(int index, int newFoundCount, float delay)
    {
        // Real-time waits and SetUpdate(true) let the animation run while the game's time scale is
        // zero.
        yield return new WaitForSecondsRealtime(delay);

        AllChestRewards[index].ChestActiveImageRef.gameObject.SetActive(true);
        Vector3 itemSize = AllChestRewards[index].gameObject.transform.localScale;
        // The chest starts at three times its size and springs back to its earlier scale over 0.2
        // seconds.
        AllChestRewards[index].gameObject.transform.localScale = Vector3.one * 3f;
        AllChestRewards[index].gameObject.transform.DOScale(itemSize, 0.2f).SetEase(DOTweenModuleUtils.SpringFunction).SetUpdate(true).OnComplete(() =>
        {
            AllChestRewards[index].GlowRef.SetActive(true);
            FoundChestsFooterTextRef.gameObject.transform.DOPunchScale(Vector3.one * 1.1f, 0.1f, 3);
            // Each chest adds its own ordinal. With 2 found before and 2 new out of 5, the footer
            // reads 3/5 and then 4/5, and the stored count itself does not change.
            FoundChestsFooterTextRef.text = string.Format("{0}/{1}", (_numberOfPreviouslyFoundChests + newFoundCount), _numberOfTotalChests);
        });
    }

    IEnumerator PlayChestInSoundDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        AudioSourceRef.PlayOneShot(ChestShowSoundClip);
    }
}
