/*
 * Reveals targetText a few characters per frame at charsPerSecond, using scaled or unscaled time.
 * LateUpdate treats any assigned text that is not a prefix of the stored full text as new text and
 * restarts from it. With a confirmButton, typing pauses each time the shown text ends in '.' or
 * '!' until confirmed() is called, but only during the first 10 seconds after setText. When the
 * whole text is shown it sets ready, calls onCompletionEnded and hides the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class Typewriter : MonoBehaviour
{
	public Text targetText;

    [Tooltip("If set, we'll wait at the end of the sentence until confirmed() is called. Callback will be added to this button.")]
    public Button confirmButton;
    public int charsPerSecond= 50;
    public bool SoundEnabled = false;
    public System.Action onCompletionEnded;
    public bool unscaledTimeUpdate;

    /// <summary>
    /// The full text being typed. The shown text is always a prefix of it while typing runs.
    /// </summary>
    private string _oldText = "";
    /// <summary>
    /// Real time of the last setText, used to end sentence pauses after 10 seconds.
    /// </summary>
    private float _sanityCheck;
    /// <summary>
    /// True while a sentence pause may hold. confirmed() clears it for one sentence, and each typed
    /// step sets it again.
    /// </summary>
    private bool _waiting;
    private bool _isReady;

    private float _charsPerFrame;
    private float _charsNow;

    protected virtual void Awake()
    {
        _waiting = true;
        _isReady = false;

        if(confirmButton != null)
        {
            confirmButton.onClick.AddListener(() => { confirmed(); });
            confirmButton.gameObject.SetActive(false);
        }


    }

    /// <summary>
    /// Stores the full text and clears the shown text, which restarts typing from the first
    /// character on the next LateUpdate.
    /// </summary>
    public virtual void setText(string text)
    {
        _oldText = text;
        targetText.text = "";
        _sanityCheck = Time.realtimeSinceStartup;
        _isReady = false;
        _charsNow = 0;
    }

    public bool isReady()
    {
        return _isReady;
    }

    public string getText()
    {
        return _oldText;
    }

    protected virtual void LateUpdate()
    {
        _charsPerFrame = (unscaledTimeUpdate?Time.unscaledDeltaTime:Time.deltaTime)*charsPerSecond;

		if(targetText.text.Length>0)
		{
			// Shown text that is longer than the full text or differs from its start was assigned
			// from outside, so it becomes the new full text.
			if(_oldText.Length < targetText.text.Length || _oldText.Substring(0, targetText.text.Length) != targetText.text )
			{
				setText(targetText.text);
			}
		}

        if (!_isReady)
        {
            if (_oldText.Length != targetText.text.Length)
            {          
                if(confirmButton != null)
                {
                    confirmButton.gameObject.SetActive(true);         
                }

                // Typing stops only when a button exists, the shown text ends in '.' or '!' and a
                // pause is still allowed.
                if (confirmButton == null || targetText.text.Length == 0 || (targetText.text[targetText.text.Length - 1] != '.' && targetText.text[targetText.text.Length - 1] != '!') || !_waiting)
                {
                    _charsNow += _charsPerFrame;

                    // The fractional count builds up across frames. At 50 per second and 60 frames
                    // per second, about 0.83 is added each frame, so the first frame shows 1
                    // character.
                    var newLength = Mathf.RoundToInt(_charsNow);

                    if (newLength > _oldText.Length)
                    {
                        targetText.text = _oldText.Substring(0, _oldText.Length);
                    }
                    else
                    {
	                    targetText.text = _oldText.Substring(0, newLength);
	                    
	                    if (SoundEnabled)
	                    {
		                    AudioManager.Instance.playSound(SoundIds.SOUND_TYPEWRITER);
	                    }
                    }

                    _waiting = true;
                }
            }

            else
            {
                // Reached when the shown length equals the full length, including an empty text,
                // so the callback runs once and then stays idle until setText.
                _isReady = true;

                if(onCompletionEnded != null)
                {
                    onCompletionEnded();
                }

                if (confirmButton != null)
                {
                    confirmButton.gameObject.SetActive(false);

                }
            }
        }

        // After 10 seconds this clears the pause flag at the end of every frame, so later sentence
        // ends no longer stop typing.
        if (Time.realtimeSinceStartup - _sanityCheck > 10)
        {
            _waiting = false;
        }
    }

    public void reset()
    {
        _oldText = "";
    }

    /// <summary>
    /// Besides ending the pause, a press mid-sentence jumps to the end of that sentence. With full
    /// text "Hi. Go!" showing "H", the next '.' is at index 2, so "Hi." is shown.
    /// </summary>
    public void confirmed()
    {
        _waiting = false;

        if (targetText.text.Length > 0 && targetText.text[targetText.text.Length - 1] != '.' && targetText.text[targetText.text.Length - 1] != '!')
        {
            var dotIndex = _oldText.IndexOf('.', targetText.text.Length);
            var exclamationMarkIndex = _oldText.IndexOf('!', targetText.text.Length);

            // Takes the earlier of the next '.' and the next '!', and falls back to '!' when no
            // '.' follows.
            if (dotIndex == -1 || exclamationMarkIndex != -1 && exclamationMarkIndex < dotIndex)
            {
                dotIndex = exclamationMarkIndex;
            }

            targetText.text = _oldText.Substring(0, dotIndex + 1);
            _charsNow = targetText.text.Length;
        }
    }
}
