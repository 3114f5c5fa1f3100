/*
 * Activates the listed menu effects at Start when the selected quality level is 1 or higher; on
 * lower levels they are left as authored.
 */
using UnityEngine;

public class AdjustingMenuEffectsToPerformance : MonoBehaviour {

    [SerializeField]
    GameObject[] EffectsOnlyForHighPerformance;

    void Start () {
        if (QualityManager.GetSelectedQuality () >= 1) {
            for (int i = 0; i < EffectsOnlyForHighPerformance.Length; i++) {
                EffectsOnlyForHighPerformance [i].SetActive (true);
            }
        }
    }

}
