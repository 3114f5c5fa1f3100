/*
 * Base ScriptableObject for star conditions. It holds the UI references, the success and failure
 * flags, and the onSuccess and onFailure actions that subclasses raise. The handler calls init,
 * then setStarConditionValue, then update every frame. The defaults here report no progress, an
 * empty description and no timer.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StarConditionScript : ScriptableObject
{
	public System.Action onSuccess;
	public System.Action onFailure;

	// Inspector properties
	public string SWRVE_ID;
	public Image progressFillImage;
	public Text descriptionText;
	public Image starImage;

	protected bool _success = false;
	protected bool _failure = false;
	/// <summary>
	/// Lets a subclass evaluate success only once.
	/// </summary>
	protected bool _successEvaluated = false;

	/// <summary>
	/// The flags live on the asset, so init resets them at the start of each use.
	/// </summary>
	public virtual void init(Image starIcon, Image progressFill, Text description)
	{
		starImage = starIcon;
		progressFillImage = progressFill;
		descriptionText = description;
		_failure = false;
		_success = false;
		_successEvaluated = false;
	}

	public virtual float getProgress()
	{
		return 0.0f;
	}

	public virtual string getDescription()
	{
		return "";
	}

	public virtual void update()
	{

	}

	public virtual float GetTimeElapsed()
	{
		return 0f;
	}

	public virtual bool getIsSuccess()
	{
		return _success;
	}

	public virtual bool getIsFailure()
	{
		return _failure;
	}

	public virtual void setStarConditionValue(string newValue)
	{

	}

	public virtual bool hasTimer()
	{
		return false;
	}
}
