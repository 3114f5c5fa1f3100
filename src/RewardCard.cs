/*
 * Holds the frame, icon, progress bar and text references of one reward card view.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardCard : MonoBehaviour
{
    public Image frame;
    public Image icon;
    public Image progressBar;
    public Text uiName;
    public Text rare;
    public Text num;
    public Text level;
    public Text progress;
    public void Init(RewardPack pack)
    {

    }
}
