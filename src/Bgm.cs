/*
 * Plays background music on one AudioSource reachable through the static inst, fading with
 * DOTween. maxVol is both the fade target and the mute state: at zero a new clip is assigned but
 * never started.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class Bgm : MonoBehaviour
{
    public static Bgm inst;
    public AudioSource aus;
    public AudioClip[] bgms;

    private float fadeTime = 1;
    private float maxVol = 0.7f;
    private float defaultVol = 0.4f;

    Action onPlayComplete;
    private void Awake()
    {
        inst = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        maxVol = GameData.Instance.isMusicEnabled() ? defaultVol : 0;
        aus.volume = maxVol;
    }

    public void Play(AudioClip clip, Action onComplete = null)
    {
        if (aus.clip != clip && clip != null)
        {
            // Fades are tagged with their clip, so this stops the fade of the outgoing clip;
            // onComplete runs when the new fade, lasting the clip's length, ends.
            DOTween.Kill(aus.clip);
            onPlayComplete = onComplete;
            aus.Stop();
            aus.clip = clip;
            if (maxVol > 0)
                aus.Play();
            aus.DOFade(maxVol, clip.length).OnComplete(()=> {
                if (onPlayComplete != null)
                    onPlayComplete();
            }).SetId(clip);
        }
    }

    public void Play(AudioClip clip,float volume)
    {
        // maxVol keeps the new volume, so the fade heads there from the restored volume t.
        float t = aus.volume;
        SetVolume(volume);
        Play(clip);
        aus.volume = t;
    }

    public void CrossFade(AudioClip clip)
    {
        aus.DOFade(0, fadeTime).OnComplete(() =>
        {
            Play(clip);
        });
    }

    public void Toggle(bool isOpen)
    {
        SetVolume(isOpen ? defaultVol : 0);
        if (isOpen && aus.clip != null && !aus.isPlaying)
            aus.Play();
    }

    public void SetVolume(float volume)
    {
        aus.volume = volume;
        maxVol = volume;
    }
}
