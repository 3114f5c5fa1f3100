/*
 * Plays a short DOTween pop-in and fade-out of a centered message at the start of a live event
 * objective. InitializeCenterCounter must run first, since every later call animates the spawned
 * instance it stores in place of the prefab. PrepareStartSequence builds the paused timeline and
 * Start plays it.
 */
using System;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class CenterInfo
{
    [SerializeField] private CenterInfoHandler centerInfoHandlerPrefab;
    private Sequence centerInfoSequence;
    
    public void InitializeCenterCounter(Transform parentTransform)
    {
        // From here on the field refers to the spawned instance, which all other methods animate.
        centerInfoHandlerPrefab = UnityEngine.Object.Instantiate(centerInfoHandlerPrefab, parentTransform);
        centerInfoHandlerPrefab.transform.SetAsFirstSibling();
        centerInfoHandlerPrefab.gameObject.SetActive(false);
    }

    public void Start()
    {
        centerInfoSequence.Play();
    }
    
    /// <summary>
    /// Resets the visuals, appends the animation to the caller's sequence and returns that same
    /// sequence unplayed.
    /// </summary>
    public Sequence ShowText(string text, Sequence sequence)
    {
        clearCenterInfo();

        centerInfoHandlerPrefab.ChangeText(text);
        centerInfoHandlerPrefab.Show();
        appendSequenceSteps(sequence);

        return sequence;
    }
    
    public void PrepareStartSequence(LiveEventMode liveEventObjective)
    {
        centerInfoSequence = DOTween.Sequence();
        
        centerInfoSequence.AppendCallback(() =>
        {
            AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_SHOW);
        });
        
        if (GameData.Instance.getSessionTournament().isSpecialTournament)
        {
            ShowText(liveEventObjective.GetSpecialEventStartDescription(), centerInfoSequence);
        }
        else
        {
            ShowText(liveEventObjective.GetStartDescription(), centerInfoSequence);    
        }

        // Prepending delays every step, the sound included. Outside standard mode the sound plays
        // at 2.5s, the text is gone by 2.8s, and then the objective activates.
        if (ObvaTixGameConfigs.mode != GameMode.STANDARD)
        {
            centerInfoSequence.PrependInterval(2.5f);    
        }
        else
        {
            centerInfoSequence.PrependInterval(0f);
        }
        
        centerInfoSequence.AppendCallback(() =>
        {
            liveEventObjective.IsObjectiveActive = true;
        });
        
        centerInfoSequence.Pause();
    }
    
    private void clearCenterInfo()
    {
        // Sets the start values the tweens animate from: background alpha 0, text scale 0, and
        // canvas-group alpha 1, which the previous run faded to 0.
        var color = centerInfoHandlerPrefab.GetBackgroundImage().color;
        color.a = 0;
        centerInfoHandlerPrefab.GetBackgroundImage().color = color;
        centerInfoHandlerPrefab.GetTextTransform().localScale = Vector3.zero;
        centerInfoHandlerPrefab.transform.localScale = Vector3.one;
        centerInfoHandlerPrefab.GetParentCanvasGroup().alpha = 1;
    }

    private void appendSequenceSteps(Sequence sequence)
    {
        sequence.AppendCallback(() => { centerInfoHandlerPrefab.Show(); });
        sequence.Append(centerInfoHandlerPrefab.GetBackgroundImage().DOFade(1, 0.1f));
        // Join makes the text scale run together with the background fade.
        sequence.Join(centerInfoHandlerPrefab.GetTextTransform().DOScale(Vector3.one, 0.1f).SetEase(Ease.OutElastic));
        sequence.AppendInterval(0.1f);
        sequence.Append(centerInfoHandlerPrefab.GetParentCanvasGroup().DOFade(0, 0.1f));
        sequence.AppendCallback(() => { centerInfoHandlerPrefab.Hide(); });
        sequence.AppendCallback(() => { centerInfoHandlerPrefab.gameObject.SetActive(false); });
    }
}
