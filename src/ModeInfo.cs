/*
 * Exposes the in-match mode HUD through the static inst set in Awake, with setters for the kill,
 * time, wave and best labels and toggles for the wave and killed panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModeInfo : MonoBehaviour
{
    public static ModeInfo inst;
    public Text time;
    public Text kill;
    public GameObject wave;
    public GameObject killed;
    public Text waveState;
    public Text best;

    void Awake()
    {
        inst = this;
    }
    
    public void SetKill(int killing)
    {
        kill.text = $"{killing}";
    }

    public void SetTime(float seconds)
    {
        // Shows minutes, seconds and sixtieths of a second without zero padding, so 125.5 seconds
        // reads 2:5:30.
        time.text = $"{(int) (seconds / 60)}:{(int) (seconds % 60)}:{Mathf.RoundToInt(60f * (seconds % 1f))}";
    }
    
    public void ToggleWave(bool isShow)
    {
        wave.gameObject.SetActive(isShow);
    }
    
    public void ToggleKilled(bool isShow)
    {
        killed.gameObject.SetActive(isShow);
    }
    
    public void SetWave(string info)
    {
        waveState.text = info;
    }
    
    public void SetBest(string info)
    {
        best.text = info;
    }
}
