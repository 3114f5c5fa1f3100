/*
 * On Awake, chooses a snow threshold and writes it into _SnowThreshold on each listed material
 * that has that property, skipping null entries. The in-game value applies only when the
 * LiveEventSnowParticles feature is on, the session is a live event and IsGameScene is set;
 * otherwise the menu value is used.
 */
using UnityEngine;

public class LiveEventsSnowEnabledDisabledHandler : MonoBehaviour
{
    public Material[] MaterialsToAffect;
    public float ThresholdToSetOnMenuEntrance;
    public float ThresholdToSetOnIngameEntrance;
    public bool IsGameScene;

    void Awake()
    {
        Process();
    }

    private void Process()
    {
        var thresholdToSetOnStart = ThresholdToSetOnMenuEntrance;
        if (SWRVE.GetResourceAttribute("Features", "LiveEventSnowParticles", false) && GameData.Instance.isLiveEventSession() && IsGameScene)
        {
            thresholdToSetOnStart = ThresholdToSetOnIngameEntrance;
        }

        for (int i = 0; i < MaterialsToAffect.Length; i++)
        {
            if (MaterialsToAffect[i] != null && MaterialsToAffect[i].HasProperty("_SnowThreshold"))
            {
                MaterialsToAffect[i].SetFloat("_SnowThreshold", thresholdToSetOnStart);
            }
        }
    }
}
