/*
 * Settings panel that mirrors the sound and music flags from GameData. Each button's original
 * background colour is stored once and restored when its option is on; disabledColor is shown when
 * it is off.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreenHandler : MonoBehaviour
{
	public Image soundDisabledImage;
	public Image musicDisabledImage;
	public Image soundButtonBg;
	public Image musicButtonBg;
	public Image dimmerImage;
	public Color disabledColor;
	public GameObject buttonBase;
    public Text syncStateText;
    
	private bool _initDone;

	private Color _soundBgColor;
	private Color _musicBgColor;
	private Color _dimmerColor;

	private bool _isOpen;

	private const string FACEBOOK_ADDRESS = "http://www.facebook.com";
	private const string TWITTER_ADDRESS = "http://www.twitter.com";
	
	/// <summary>
	/// If the panel starts active in the scene, Start hides it. If openSettings activated it,
	/// _isOpen is already true, so it stays shown.
	/// </summary>
	void Start()
	{
		init();
		
		if(!_isOpen)
		{
			gameObject.SetActive(false);
		}
	}

	void init()
	{
		// The colours are captured only once, before setButtonImageStates can overwrite them with
		// disabledColor.
		if(!_initDone)
		{
			_initDone = true;
			_soundBgColor = soundButtonBg.color;
			_musicBgColor = musicButtonBg.color;
			_dimmerColor = dimmerImage.color;
		}
	}

	public void openSettings()
	{
		// The panel opens only from a closed, inactive state, so calling this twice does nothing.
		if (!_isOpen && !gameObject.activeSelf) 
		{
			_isOpen = true;

			init();

			gameObject.SetActive(true);

			setButtonImageStates();
			dimmerImage.color = _dimmerColor;

			RectTransform rectTransform = buttonBase.GetComponent<RectTransform>();
			// The button base is placed half its own width to the right of its anchor.
			rectTransform.anchoredPosition = new Vector2(rectTransform.rect.width / 2, rectTransform.anchoredPosition.y);
		}
	}

	public void setButtonImageStates()
	{
		if (GameData.Instance.isSoundEnabled())
		{
			soundDisabledImage.gameObject.SetActive(false);
			soundButtonBg.color = _soundBgColor;
		}
		else
		{
			soundDisabledImage.gameObject.SetActive(true);
			soundButtonBg.color = disabledColor;
		}

		if (GameData.Instance.isMusicEnabled())
		{
			musicDisabledImage.gameObject.SetActive(false);
			musicButtonBg.color = _musicBgColor;
		}
		else
		{
			musicDisabledImage.gameObject.SetActive(true);
			musicButtonBg.color = disabledColor;
		}
	}

	public void openFacebook()
	{
		Application.OpenURL(FACEBOOK_ADDRESS);
	}

	public void openTwitter()
	{
		Application.OpenURL(TWITTER_ADDRESS);
	}
	
	public void closeSettings()
	{
		// Only the open flag is cleared here. That lets openSettings pass its check again once the
		// object is inactive.
		if (_isOpen)
		{ 
			_isOpen = false;
		}
	}
	
	private IEnumerator hideOnComplete(float delay)
	{
		// A realtime wait keeps working while Time.timeScale is zero.
		yield return new WaitForSecondsRealtime(delay);
		gameObject.SetActive(false);
	}

	public void toggleSounds()
	{
		// Each toggle flips one flag, passes the other through unchanged, and then repaints both
		// buttons.
		GameData.Instance.setSoundOptions(!GameData.Instance.isSoundEnabled(), GameData.Instance.isMusicEnabled());
		setButtonImageStates();
	}

	public void toggleMusic()
	{
		GameData.Instance.setSoundOptions(GameData.Instance.isSoundEnabled(), !GameData.Instance.isMusicEnabled());
		setButtonImageStates();
	}
}
