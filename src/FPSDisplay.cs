/*
 * Holds a Text reference for a frame-rate readout; its Update body is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
    public Text fpstext;
    void Update()
    {
    }
}
