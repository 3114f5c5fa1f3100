/*
 * Plays sound effects through a fixed pool of AudioSources, reusing an idle source or, when all
 * are busy, the first one. Repeats are timed with DOTween tweens whose id is the clip. This lets
 * StopPlayLoop cancel pending repeats and stop every source holding that clip. Start applies the
 * saved sound volume to all sources.
 */
using DG.Tweening;
using UnityEngine;

public class Sfx : MonoBehaviour
{
    public static Sfx inst; 
    public AudioSource[] auses;
    
    // 特殊音效
    public AudioClip onPause;
    public AudioClip onContinue;
    public AudioClip onLevelUp;
    public AudioClip onGet2Life;
    public AudioClip onBonus;
    public AudioClip onSelect;
    public AudioClip onSelected;
    public AudioClip onTalk;
    public AudioClip onText;
    public AudioClip onTip;
    public AudioClip onTitle;
    public AudioClip onError;

    void Awake()
    {
        inst = this;
    }

    void Start()
    {
        SetVolume(SaveManager.SoundVolume);
    }

    /// <summary>
    /// 播放一段音频剪辑。
    /// </summary>
    /// <param name="clip">音频剪辑</param>
    /// <returns></returns>
    public AudioSource Play(AudioClip clip)
    {
        // The clip is also assigned so that StopPlayLoop can later find this source by its clip.
        AudioSource aus = PickIdlePlayer();
        aus.clip = clip;
        aus.PlayOneShot(clip);
        return aus;
    }

    /// <summary>
    /// Falls back to auses[0] when every source is busy, so the new sound shares that source with
    /// whatever it is already playing.
    /// </summary>
    public AudioSource PickIdlePlayer()
    {
        foreach (AudioSource aus in auses)
            if (!aus.isPlaying)
                return aus;
        return auses[0];
    }

    /// <summary>
    /// 播放一段音频剪辑。
    /// </summary>
    /// <param name="clip">音频剪辑</param>
    /// <param name="volume">音量大小</param>
    /// <returns></returns>
    public AudioSource Play(AudioClip clip, float volume)
    {
        AudioSource aus = PickIdlePlayer();
        float lastVolume = aus.volume;
        aus.clip = clip;
        // PlayOneShot scales by the source volume, so passing volume / lastVolume yields the
        // requested level. Example: a source at 0.5 and a volume of 0.25 give a scale of 0.5,
        // heard at 0.25. A source at volume 0 gets scale 0 and stays silent.
        aus.PlayOneShot(clip, lastVolume > 0 ? volume / lastVolume : 0f);
        aus.volume = lastVolume;
        return aus; 
    }

    /// <summary>
    /// 循环播放一段音频剪辑。
    /// </summary>
    /// <param name="clip">剪辑</param>
    /// <param name="loops">播放次数</param>
    /// <param name="interval">播放间隔</param>
    /// <param name="volume">音量大小</param>
    public void PlayInLoops(AudioClip clip, int loops = -1, int interval = 0, float volume = -1)
    {
        // A negative volume, the default, means the first source's current volume is used.
        volume = volume >= 0 ? volume : auses[0].volume;

        AudioSource src = Play(clip, volume);
        // Zero or negative loops replace the one-shot with the source's own looping playback of
        // the assigned clip.
        if (loops <= 0)
        {
            src.Stop();
            src.loop = true;
            src.Play();
        }
        else
        {
            src.loop = false;
            // The first play already happened above, so loops - 1 more are scheduled. Each DOScale
            // tween serves only as a timer. With interval 10 and a fixed step of 0.02 s, repeats
            // start at 0.2 s, 0.4 s and so on; without an interval, they start at multiples of the
            // clip length.
            for (int i = 0; i < loops - 1; i++)
            {
                if (interval > 0)
                {
                    transform.DOScale(1, interval * Time.fixedDeltaTime * (i + 1)).OnComplete(() => Play(clip, volume)).id = clip;
                }
                else
                {
                    transform.DOScale(1, clip.length * (i + 1)).OnComplete(() => Play(clip, volume)).id = clip;
                }
            }
        }
    }

    /// <summary>
    /// 结束播放循环音效
    /// </summary>
    /// <param name="clip"></param>
    public void StopPlayLoop(AudioClip clip)
    {
        DOTween.Kill(clip);
        // 遍历所有播放器，寻找查找指正播放音频剪辑的播放器
        foreach (AudioSource auSource in auses)
            if (auSource.clip == clip)
            {
                auSource.loop = false;
                auSource.Stop();
            }
    }

    /// <summary>
    /// 设置播放器的音量
    /// </summary>
    /// <param name="volume"></param>
    public void SetVolume(float volume)
    {
        foreach (var auSource in auses)
        {
            auSource.volume = volume;
        }
    }
}
