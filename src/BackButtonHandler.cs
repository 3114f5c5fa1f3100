using UnityEngine;

public class BackButtonHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Clears any back action left over from a previous scene.
		GameData.Instance.setAndroidBackButtonAction (null);
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		// On Android, the hardware back key is reported as Escape.
		if (Input.GetKeyDown(KeyCode.Escape)){
			GameData.Instance.executeAndroidBackButtonAction ();
		}
	}
}
