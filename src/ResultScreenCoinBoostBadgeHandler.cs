/*
 * Shows the current coins doubler multiplier as text once on start, for example x2.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultScreenCoinBoostBadgeHandler : MonoBehaviour
{
    public Text MultiplicationTextRef;

    void Start()
    {
        MultiplicationTextRef.text = string.Format("x{0}", CoinsDoublerController.Instance.GetMultiplier());
    }
}
