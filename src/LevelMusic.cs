/*
 * Picks level music at Start and plays it through AudioManager on an added 2D source. It then
 * fades the music down while the game is not running and back up while it is.
 */
using UnityEngine;
using UnityEngine.Audio;

public class LevelMusic : MonoBehaviour
{
    private AudioSource combatAudio;
    private AudioSource _levelMusic;
    public AudioMixerGroup explorationGroup;
    public AudioMixerGroup combatGroup;
    
    private LevelController _controller;

    void Start()
    {
        _controller = GetComponent<LevelController>();
        AudioClip music = GameData.Instance.inGameMusic;
        // Later checks override earlier ones, so a live event session always gets combat music.
        if (GameData.Instance.getSessionLevelFilePath().Length > 2)
        {
            music = GameData.Instance.inGameCustomMusic;
        }
        if (GameData.Instance.isLiveEventSession())
        {
            music = GameData.Instance.combatMusic;
        }
        if (music)
        {
            _levelMusic = Utils.add2DAudioSource(this.gameObject, explorationGroup, music, true);
            _levelMusic.volume = 1f;
            AudioManager.Instance.playMusic(_levelMusic);
        }
    }

    void Update()
    {
        if (_levelMusic == null)
        {
            return;
        }
        if (!_controller.gameRunning)
        {
            if (_levelMusic.volume > 0f)
            {
                // Unscaled time keeps the fade moving when the time scale is zero; at 2 per
                // second, full volume fades out in half a second.
                _levelMusic.volume -= Time.unscaledDeltaTime * 2f;
            }
        }
        else if (_levelMusic && _levelMusic.volume < 1f)
        {
            _levelMusic.volume += Time.deltaTime * 2f;
        }
    }
}
