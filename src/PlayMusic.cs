/*
 * Plays a music clip through AudioManager on a 2D source created on a new GameObject. Playback
 * starts at Start or OnEnable, optionally after a realtime delay. It can fade in over one second
 * and fade out over half a second on disable.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

public class PlayMusic : MonoBehaviour
{
    public AudioClip music;
    public AudioMixerGroup group;
    public float delay;
    public bool fadeIn;
    public bool playOnEnableInsteadOfStart;
    public bool fadeOutOnDisable;
    private AudioSource _source;

    void Start() {
        if (!playOnEnableInsteadOfStart) {
            startPlaying();
        }
    }

    void OnEnable() {
        if (playOnEnableInsteadOfStart) {
            startPlaying();
        }
    }

    void startPlaying() {
        if (!music) {
            return;
        }

        // The source is added to its own new GameObject rather than to this one.
        this._source = Utils.add2DAudioSource(new GameObject(), group, music, true);
        if (delay <= 0f) {
            playMusic();
        } else {
            StartCoroutine(delayedPlay());
        }
    }

    void volumeChanged(float volume) {
        _source.volume = volume;
    }

    void playMusic() {
        if (fadeIn) {
            _source.volume = 0f;
            // The tween drives the volume from 0 to 1 over one second through volumeChanged.
            DOTween.To(this.volumeChanged, 0f, 1f, 1f).SetEase(Ease.Linear);
        }
        AudioManager.Instance.playMusic(this._source);
    }

    private IEnumerator delayedPlay() {
        yield return new WaitForSecondsRealtime(delay);
        playMusic();
    }

    void OnDisable() {
        if (fadeOutOnDisable) {
            DOTween.To(this.volumeChanged, _source.volume, 0f, 0.5f).SetEase(Ease.Linear);
        }
    }
}
