/*
 * Shows progress toward the current hunter-points goal as a slider and a "points/target" label,
 * and pulses a claim image once the target is reached. Awake caches the image's starting color and
 * subscribes to GameData's goal-changed event. UpdateView rebuilds everything and runs on OnEnable
 * and on each goal change. OnDisable kills the pulse tween and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class HunterPopupButton : MonoBehaviour
{
    [SerializeField] private HunterPointsSettings hunterPointsSettings;
    [SerializeField] private Slider progressBar;
    [SerializeField] private Text progressText;
    public Image claimAnimation;
    public float animationTime;
    
    // Private
    private Color cachedColor;
    private Sequence animation;

 
    void Awake()
    {
        // Cached before any tween runs, so each pulse can start from and return to the image's
        // authored color.
        cachedColor = claimAnimation.color;
        GameData.Instance.onHunterPointsGoalChanged += OnHunterPointsGoalChanged;
    }


    void OnEnable()
    {
      UpdateView();
    }

    void OnHunterPointsGoalChanged(int newGoal)
    {
        UpdateView();
    }

    void UpdateView()
    {
        int goalIndex = GameData.Instance.GetCurrentHunterGoalIndex();
        claimAnimation.gameObject.SetActive(false);
        HunterPointsEntry goalData = hunterPointsSettings.GetGoalData(goalIndex);
        int root = hunterPointsSettings.GetPointsForIndex(goalIndex);
        // The band between root minus this goal's pointsNeeded and root maps to 0..1. For example,
        // root 300, pointsNeeded 100 and 250 points give (250 - 200) / 100 = 0.5.
        progressBar.value = (GameData.Instance.GetHunterPoints() - (root - goalData.pointsNeeded)) / (float) goalData.pointsNeeded;

        progressText.text = GameData.Instance.GetHunterPoints() + "/" + root;

        if (GameData.Instance.GetHunterPoints() >= root)
        {
            claimAnimation.gameObject.SetActive(true);
            claimAnimation.color = cachedColor;
            // A fresh sequence is built on each refresh. SetLoops(-1) repeats the fade to white
            // and back until OnDisable kills it.
            animation = DOTween.Sequence();
            animation.SetLoops(-1);
            animation.Append(claimAnimation.DOColor(Color.white, animationTime));
            animation.Append(claimAnimation.DOColor(cachedColor, animationTime));
            animation.Play();
        }
        else
        {
            claimAnimation.gameObject.SetActive(false);
        }
        
    }

    void OnDisable()
    {
        animation.Kill(false);
    }

    void OnDestroy()
    {
        GameData.Instance.onHunterPointsGoalChanged -= OnHunterPointsGoalChanged;
    }
}
