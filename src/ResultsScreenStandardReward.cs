using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple class, that keeps references to text values in the results screen rewards.
/// </summary>
public class ResultsScreenStandardReward : MonoBehaviour
{   
    /// <summary>
    /// Value of currency in the text.
    /// </summary>
    public Text ValueTextRef;
}
