/*
 * Extends Typewriter to show timed messages on a background panel that resizes to fit the text.
 * showText sets the text, records the start time and restarts the typewriter. LateUpdate resizes
 * the panel and calls hideText once displayTime seconds have passed.
 */
using UnityEngine;

public class IngameTextHandler : Typewriter
{
	public float displayTime = 7f;

	public RectTransform textBase;

	private float _displayTime;

	private float _showTime;

	private string _lastText;

	protected override void Awake()
	{
		base.Awake();
		// Text already set before start is shown with the default display time.
		if ((bool)targetText && targetText.text.Length > 0)
		{
			showText(targetText.text);
		}
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		if ((bool)textBase && textBase.gameObject.activeSelf)
		{
			if (targetText.text.Length > 0)
			{
				textBase.sizeDelta = new Vector2(targetText.gameObject.GetComponent<RectTransform>().rect.width + 10f, textBase.rect.height);
			}
			else
			{
				textBase.sizeDelta = new Vector2(0f, textBase.rect.height);
			}
		}
		// A display time of zero or less keeps the text up until hideText is called.
		if (_displayTime > 0f && Time.time > _showTime + _displayTime)
		{
			_displayTime = 0f;
			hideText();
		}
	}

	public void setText(string text, bool typewriter = true)
	{
		// Repeating the last text with the typewriter on is ignored, so typing does not restart.
		// With the typewriter off, the text is written straight through.
		if (!(text == _lastText && typewriter))
		{
			_lastText = text;
			base.setText(text);
			if (!typewriter)
			{
				targetText.text = text;
			}
		}
	}

	public void showText(string text, float time)
	{
		// The same text with the same duration is ignored; a new duration re-shows the text and
		// restarts the timer.
		if (!(text == _lastText) || time != _displayTime)
		{
			_lastText = text;
			_displayTime = time;
			_showTime = Time.time;
			if ((bool)textBase)
			{
				textBase.gameObject.SetActive(value: true);
			}
			targetText.text = text;
			reset();
		}
	}

	public void showText(string text, float time, SoundIds soundToPlay)
	{
		AudioManager.Instance.playSound(soundToPlay);
		showText(text, time);
	}

	public void showText(string text)
	{
		showText(text, displayTime);
	}

	public void showText(string text, SoundIds soundToPlay)
	{
		showText(text, displayTime, soundToPlay);
	}

	public void hideText()
	{
		// Clearing goes through setText, so the empty string becomes the last text and a later
		// showText of any real text is accepted.
		setText("");
		if ((bool)textBase)
		{
			textBase.sizeDelta = new Vector2(0f, textBase.rect.height);
			textBase.gameObject.SetActive(value: false);
		}
	}
}
