/*
 * While the credits panel is active it sits on the window stack and the Android back button closes
 * it; disabling the panel undoes both.
 */
using UnityEngine;

public class CreditsPanel : MonoBehaviour
{
	private void OnEnable()
	{
		GameData.Instance.pushWindowOnStack(base.gameObject);
		GameData.Instance.setAndroidBackButtonAction(delegate
		{
			base.gameObject.SetActive(value: false);
		});
	}

	private void OnDisable()
	{
		// GameData may already be destroyed during teardown, so the Unity null check skips the
		// cleanup then.
		if ((bool)GameData.Instance)
		{
			GameData.Instance.setAndroidBackButtonAction(null);
			GameData.Instance.popLastWindowFromStack();
		}
	}
}
