/*
 * Shows the player's gem and coin totals, exposes itself through a static field so other screens
 * can call Refresh after changing currency, and quits the application on Escape.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

using UnityEngine.AI;



using DG.Tweening;
public class TopNaviBar : MonoBehaviour {
	
	public static TopNaviBar inst;
	public Text gem;
	public Text coin;
	
	public SettingPanel setting;
	
	void Awake() {
		// The last bar to awake is the one reached through inst.
		inst = this;
	}
	
	void Start() {
		Refresh();
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}

	public void OnGemBtn() {

	}
	
	public void OnCoinBtn() {

	}
	
	public void OnSettingBtn() {
		setting.gameObject.SetActive(true);
		AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
	}
	
	public void Refresh() {
		gem.text = GameData.Instance.getGems() + "";
		coin.text = GameData.Instance.getCoins() + "";
	}
	
}
