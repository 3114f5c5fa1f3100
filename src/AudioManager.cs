/*
 * Plays sounds and music as a singleton that survives scene loads. Callers pass a sound ID; its
 * SoundSpecs are looked up through ListConfig, one of its clips is picked at random, and getSource
 * turns it into an AudioSource. Every source played is tracked in _sounds or _musics, so
 * settingsChanged can reapply the mute settings. Tracked sounds are stopped and cleared on each
 * scene load, and finished ones are pruned every 5 seconds. At Start, mixer volumes are set from
 * GameData. When SoundLogging is on, each newly used sound ID is written to files.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;
using UnityEngine.Serialization;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// The first AudioManager to wake owns this; Awake destroys any later duplicates.
    /// </summary>
    private static AudioManager instance;
    public static AudioManager Instance => instance;

    /// <summary>
    /// Filled only while SoundLogging is on; it holds each sound ID's name once.
    /// </summary>
    List<string> UsedSoundIds = new List<string>();
    public AudioMixer AudioMixerRef;
    /// <summary>
    /// May hold the same source more than once, because playSound adds it on every play without
    /// checking.
    /// </summary>
    public List<AudioSource> _sounds;
    /// <summary>
    /// Unlike _sounds, music entries are not removed by the periodic cleanup or on scene load.
    /// </summary>
    public List<AudioSource> _musics;
    private float _cleanUpStamp;

    /// <summary>
    /// Gates both loading and saving of the used-sound list.
    /// </summary>
    private bool SoundLogging = false;
    private AnimationCurve defaultSpatialCurve;
    private AnimationCurve defaultVolumeRollOffCurve;

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            _sounds = new List<AudioSource>(10);
            _musics = new List<AudioSource>(10);
            _cleanUpStamp = Time.time;
            if (SoundLogging)
                LoadSoundListFromFile();
        }
        else
        {
            Destroy(gameObject);
        }
        
        // create default curve for spatial audio
        defaultSpatialCurve = new AnimationCurve();
        // The spatial blend rises fast: 0 (fully 2D) at 0, 0.8 at 0.25, 0.9 at 0.5, then 1 (fully
        // 3D) from 1 up to 2.
        defaultSpatialCurve.AddKey(0, 0);
        defaultSpatialCurve.AddKey(1f / 4, 0.8f);
        defaultSpatialCurve.AddKey(1f / 2, 0.9f);
        defaultSpatialCurve.AddKey(1f, 1f);
        defaultSpatialCurve.AddKey(1f * 2, 1f);

        defaultVolumeRollOffCurve = new AnimationCurve();
        // Full volume up to 7.5 and silence at 40, matching playSoundAtPosition's default
        // distances so those calls reuse these cached curves.
        defaultVolumeRollOffCurve.AddKey(7.5f, 1f);
        defaultVolumeRollOffCurve.AddKey(40f, 0f);
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static, so a destroyed duplicate leaves it
        // alone.
        if (instance.gameObject == gameObject)
        {
            instance = null;
        }
    }
    
    /// <summary>
    /// Call this after the sound or music toggles change; it applies the new mute state to sources
    /// that are already playing.
    /// </summary>
    public void settingsChanged()
    {
        foreach (var sound in _sounds)
        {
            // Destroyed sources can stay in the lists until the next cleanup, so nulls are
            // skipped.
            if (sound != null)
            {
                sound.mute = !GameData.Instance.isSoundEnabled();
            }
        }

        foreach (var sound in _musics)
        {
            if (sound != null)
            {
                sound.mute = !GameData.Instance.isMusicEnabled();
            }
        }
    }

    public void playMusic(SoundIds id)
    {
        var specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(id);
        // Random.Range with ints excludes the upper bound, so the index runs from 0 to Length-1.
        playMusic(specs.getSource(specs.sounds[Random.Range(0, specs.sounds.Length)]));
    }

    public void playMusic(AudioSource music)
    {
        if (music.outputAudioMixerGroup == null)
        {
            Debug.LogWarning("Playing " + music + " which doesn't use AudioMixer");
        }
        // Music is muted by the music toggle, while playSound uses the sound toggle.
        music.mute = !GameData.Instance.isMusicEnabled();
        _musics.Add(music);
        music.Play();
    }

    public void playSoundLoop(SoundIds id)
    {
        if (id != SoundIds.SOUND_NONE)
        {
            playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id), true);
        }
    }

    public void stopSoundLoop(SoundIds id)
    {
        if (id != SoundIds.SOUND_NONE)
        {
            stopSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id), true);
        }
    }
    
    /// <summary>
    /// Despite the names, maxVolumeDistance becomes minDistance (full volume inside it) and
    /// minVolumeDistance becomes maxDistance (silence beyond it).
    /// </summary>
    public void playSoundAtPosition(SoundIds id, Vector3 position, float maxVolumeDistance = 7.5f, float minVolumeDistance = 40f)
    {
        if (id != SoundIds.SOUND_NONE)
        {
            // Each newly seen ID is added once, and the whole list is rewritten to disk right
            // away.
            if (SoundLogging && !UsedSoundIds.Contains(id.ToString()))
            {
                UsedSoundIds.Add(id.ToString());
                SaveSoundListToFile();
            }
            var specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(id);
            
            if (specs == null)
            {
                return;
            }
            var source = specs.getSource(specs.sounds[Random.Range(0, specs.sounds.Length)]);
            source.loop = false;
            source.spatialize = true;
            source.minDistance = maxVolumeDistance;
            source.maxDistance = minVolumeDistance;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.gameObject.transform.position = position;
            // Custom distances get freshly built curves. For example, 5 and 20 give a rolloff from
            // volume 1 at 5 to 0 at 20. The defaults reuse the curves built in Awake.
            if (maxVolumeDistance != 7.5f || minVolumeDistance != 40f)
            {
                AnimationCurve spatialCurve = new AnimationCurve();
                spatialCurve.AddKey(0, 0);
                spatialCurve.AddKey(1f / 4, 0.8f);
                spatialCurve.AddKey(1f / 2, 0.9f);
                spatialCurve.AddKey(1f, 1f);
                spatialCurve.AddKey(1f * 2, 1f);

                AnimationCurve rollOffCurve = new AnimationCurve();
                rollOffCurve.AddKey(maxVolumeDistance, 1f);
                rollOffCurve.AddKey(minVolumeDistance, 0f);
                
                source.SetCustomCurve(AudioSourceCurveType.SpatialBlend, spatialCurve);
                source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, rollOffCurve);
            }
            else
            {
                source.SetCustomCurve(AudioSourceCurveType.SpatialBlend, defaultSpatialCurve);
                source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, defaultVolumeRollOffCurve);
            }
            // spatialized=true stops the shared overload from moving the source back to the
            // origin.
            playSound(source, specs.Pitch, specs.PitchShiftRangeFrom, specs.PitchShiftRangeTo, specs, true);
        }
    }
    public void playSound(SoundIds id)
    {
        if (id != SoundIds.SOUND_NONE)
        {
            if (SoundLogging && !UsedSoundIds.Contains(id.ToString()))
            {
                UsedSoundIds.Add(id.ToString());
                SaveSoundListToFile();
            }
            // A null result from getSpecs is handled inside the called overload, which returns
            // early.
            playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id));
        }
    }
    
    public void playSound(SoundSpecs specs, bool IsLoop = false, float Att = 1f)
    {
        if (specs == null)
        {
            return;
        }
        // The chosen source's loop flag and volume are overwritten on every call, so values left
        // over from earlier plays don't carry over.
        var source = specs.getSource(specs.sounds[Random.Range(0, specs.sounds.Length)]);
        if (IsLoop)
        {
            source.loop = true;
        }
        else
        {
            source.loop = false;
        }

        // Att is used directly as the volume, so the default of 1 plays at full source volume.
        source.volume = Att; ;
        playSound(source, specs.Pitch, specs.PitchShiftRangeFrom, specs.PitchShiftRangeTo, specs);
    }

    public void playSound(AudioSource sound, float Pitch = 1f, float PitchShiftRangeFrom = 1f, float PitchShiftRangeTo = 1f, SoundSpecs specs = null, bool spatialized = false)
    {
        // Plays without a mixer group still run, but they bypass the mixer volume settings applied
        // in Start, hence the warning.
        if (sound.outputAudioMixerGroup == null)
        {
            Debug.LogWarning("Playing " + sound + " which doesn't use AudioMixer");
        }

        sound.mute = !GameData.Instance.isSoundEnabled();
        _sounds.Add(sound);
        float pit = Pitch;
        // Both bounds set to 1 mean no random shift. Otherwise, for example, Pitch 1 with the
        // range 0.9–1.1 might give 1.05.
        if (PitchShiftRangeFrom != 1f || PitchShiftRangeTo != 1f)
        {
            float RndPitch = Random.Range(PitchShiftRangeFrom, PitchShiftRangeTo);
            pit *= RndPitch;
        }
        // Pitch is written only when it differs from 1, so a source keeps whatever pitch it had
        // before when the result is exactly 1.
        if (pit != 1f)
        {
            sound.pitch = pit;
        }
        sound.spatialize = spatialized;
        if (!spatialized)
            sound.gameObject.transform.position = Vector3.zero;
        
        sound.Play();
    }
    
    public void stopSound(SoundIds id)
    {
        if (id != SoundIds.SOUND_NONE)
        {
            stopSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id));
        }
    }

    public void stopSound(SoundSpecs specs, bool IsLoop = false)
    {
        // The randomly chosen source serves only to get a name for matching; setting loop to false
        // makes a looped sound stop repeating.
        var source = specs.getSource(specs.sounds[Random.Range(0, specs.sounds.Length)]);
        if (IsLoop)
        {
            source.loop = false;
        }

        stopSound(source, specs);
    }

    public void stopSound(AudioSource sound, SoundSpecs specs = null)
    {
        // The name match is a substring test, so a source named "Hit" also matches tracked sources
        // named "Hit2".
        List<AudioSource> temp = _sounds.FindAll(x => x.name.Contains(sound.name));
        if (temp.Count > 0)
        {
            foreach (var se in temp)
            {
                // With specs given, only matching tracked sources that belong to those specs are
                // stopped; without specs, every name match is stopped.
                if (specs != null)
                {
                    foreach (var sp in specs.sources)
                    {
                        if (se == sp)
                        {
                            se.Stop();
                        }
                    }
                }
                else
                {
                    se.Stop();
                }
            }
        }
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // Iterating backwards keeps the indices valid while RemoveAt shrinks the list; every sound
        // entry is removed, while music is left untouched.
        for (int i = _sounds.Count - 1; i >= 0; i--)
        {
            if (_sounds[i] != null)
            {
                if (_sounds[i].isPlaying)
                    _sounds[i].Stop();
            }

            _sounds.RemoveAt(i);
        }
    }

    private void Start()
    {
        var musicVolume = GameData.Instance.GetMsxVolume();
        // Mixer values are in dB. A music volume of 0.5 over a 30 dB range gives -15, and sfx 0.5
        // over 20 gives -10.
        AudioMixerRef.SetFloat("MsxVolume", FloatToDb(musicVolume));

        var sfxVolume = GameData.Instance.GetSfxVolume();
        AudioMixerRef.SetFloat("SfxVolume", FloatToDb(sfxVolume, 20));

        // The mute parameters map enabled to 0 dB and disabled to -80 dB through FloatToDb.
        AudioMixerRef.SetFloat("MuteMsx", Instance.FloatToDb(GameData.Instance.isMusicEnabled() ? 1 : 0));
        AudioMixerRef.SetFloat("MuteSfx", Instance.FloatToDb(GameData.Instance.isSoundEnabled() ? 1 : 0));
    }

    private void Update()
    {
        // Pruning runs at most every 5 seconds; it drops destroyed sources and ones that have
        // stopped playing.
        if (Time.time - _cleanUpStamp > 5f)
        {
            _cleanUpStamp = Time.time;
            for (int i = _sounds.Count - 1; i >= 0; i--)
            {
                if (_sounds[i] == null || !_sounds[i].isPlaying)
                {
                    _sounds.RemoveAt(i);
                }
            }
        }
    }
    
    private void SaveSoundListToFile()
    {
        // One ID per line, stored under the app's persistent data folder.
        File.WriteAllLines(Application.persistentDataPath + "/SoundsUsed.dat", UsedSoundIds);
        if(SoundLogging)
            SaveSoundsAsTxt();
    }

    private void LoadSoundListFromFile()
    {
        if (File.Exists(Application.persistentDataPath + "/SoundsUsed.dat"))
        {
            // Replaces the in-memory list with what is on disk, so IDs logged in earlier sessions
            // are not logged again.
            UsedSoundIds = new List<string>(File.ReadAllLines(Application.persistentDataPath + "/SoundsUsed.dat"));
        }
    }
    private void SaveSoundsAsTxt()
    {
        string filePath = Path.Combine(Application.persistentDataPath, "SoundsUsedList.txt");
        string content = "";
        foreach (var id in UsedSoundIds)
        {
            content += id + "\n";
        }
        File.WriteAllText(filePath, content);
    }

    public float FloatToDb(float value, float maxDbRange = 30)
    {
        // Above 0.01, the value maps linearly onto -range to 0 dB, so 1 gives 0. Otherwise it uses
        // an 80 dB scale, so 0 gives -80 and 0.01 gives -79.2.
        if (value > 0.01f)
        {
            return value * maxDbRange - maxDbRange;
        }
        return value * 80f - 80f;
    }
}
