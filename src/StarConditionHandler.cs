/*
 * Binds one StarConditionScript asset to its UI row. setStarCondition wires the asset's success
 * and failure actions to this handler, initializes the asset with the row's images and text,
 * applies the configured value, and shows the star or the progress bar depending on whether the
 * star was already obtained. Update drives the asset's update each frame, and the subscriptions
 * follow the component's enable state. On success the star image replaces the bar and the earned
 * star count rises; on failure the description fades.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarConditionHandler : MonoBehaviour
{
	//GameObjects

	public Text description;
	public Image starIcon;
	public Image starIconBg;
	public Image starProgressFill;
	public Image colorDot;

	//Private

	private StarConditionScript _starConditionScript;

	// Methods

	void Start()
	{

	}

	void OnEnable()
	{
		// Subscriptions follow enable state; setStarCondition also subscribes, so handlers are
		// removed first to keep a single subscription.
		if (_starConditionScript)
		{
			_starConditionScript.onSuccess -= onSuccessAction;
			_starConditionScript.onFailure -= onFailureAction;
			_starConditionScript.onSuccess += onSuccessAction;
			_starConditionScript.onFailure += onFailureAction;
		}
	}

	void OnDisable()
	{
		if (_starConditionScript)
		{
			_starConditionScript.onSuccess -= onSuccessAction;
			_starConditionScript.onFailure -= onFailureAction;
		}
	}

	void Update()
	{
		if (_starConditionScript)
		{
			_starConditionScript.update();
		}
	}

	public void setStarCondition(StarCondition starCondition, bool starObtained)
	{
		// Detaches from the previous asset so a reused row does not keep reacting to it.
		if (_starConditionScript)
		{
			_starConditionScript.onSuccess -= onSuccessAction;
			_starConditionScript.onFailure -= onFailureAction;
		}
		_starConditionScript = starCondition.StarConditionScript;
		// Removing before adding keeps a single subscription if OnEnable already attached to this
		// same asset.
		_starConditionScript.onSuccess -= onSuccessAction;
		_starConditionScript.onFailure -= onFailureAction;
		_starConditionScript.onSuccess += onSuccessAction;
		_starConditionScript.onFailure += onFailureAction;
		// init must come before SetStarConditionValue, because init clears the success and failure
		// flags and the value step may set failure immediately.
		_starConditionScript.init(starIcon, starProgressFill, description);
		starCondition.SetStarConditionValue();
		// The description is read after the value is applied, since texts such as the kill target
		// or time limit depend on it.
		description.text = _starConditionScript.getDescription();
		starIconBg.gameObject.SetActive(!starObtained);
		starProgressFill.gameObject.SetActive(!starObtained);
		starIcon.gameObject.SetActive(starObtained);
		colorDot.gameObject.SetActive(false);
	}

	public StarConditionScript getStarConditionScript()
	{
		return _starConditionScript;
	}

	public bool isSuccess()
	{
		// Requires setStarCondition to have run first.
		return _starConditionScript.getIsSuccess();
	}

	private void onSuccessAction()
	{
		_starConditionScript.starImage.gameObject.SetActive(true);
		_starConditionScript.progressFillImage.gameObject.SetActive(false);
		GameData.Instance.increaseEarnedStars();
	}

	private void onFailureAction()
	{
		Color fadedColor = _starConditionScript.descriptionText.color;
		// Only the alpha changes, to 0.3, so the text keeps its original colour.
		fadedColor.a = 0.3f;
		_starConditionScript.descriptionText.color = fadedColor;
	}
}
