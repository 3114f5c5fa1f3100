/*
 * Shows a live-event run time as text every frame. Elapsed time is counted in hundredths of a
 * second by updateTimer and held only in encoded form, decoded on each read and re-encoded on each
 * increment. The object disables itself outside live-event sessions.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventTimer : MonoBehaviour {
	public Text timerText;

	HealthHandler _playerHealthHandler;

	const int TIMER_UPDATE_RATE = 100;

	float _timerUpdateTime;
	uint _timerFrameCount;

	// Use this for initialization
	void Awake () {
		_playerHealthHandler =  LevelController.Instance.player.GetComponent<HealthHandler>();
		this.gameObject.SetActive(GameData.Instance.isLiveEventSession());
	}

	void Start () {
		initializeTimer();
	}

	void Update () {
		timerText.text = this.getTimeString();
	}

	uint encodeCounter(uint x) {
		// decodeCounter inverts this. The shifted term leaves the low 16 bits untouched, so
		// decoding can rebuild that term from them.
		return x ^ 0xDEADC0DE ^ ((x ^ 0xC0DE) & 0xFFFF) << 16;
	}

	uint decodeCounter(uint x) {
		return x ^ ((x & 0xFFFF) << 16) ^ 0xDEADC0DE;
	}

	void initializeTimer() {
		_timerUpdateTime = 0;
		_timerFrameCount = encodeCounter(0);
	}

	public void updateTimer() {
		_timerUpdateTime += Time.deltaTime;

		// Whole 0.01 s steps are counted and the rest is carried over: a 0.025 s frame adds 2 and
		// leaves about 0.005 s.
		while(_timerUpdateTime >= (1.0f / TIMER_UPDATE_RATE)) {
			_timerUpdateTime -= (1.0f / TIMER_UPDATE_RATE);
			_timerFrameCount = encodeCounter(decodeCounter(_timerFrameCount) + 1);
		}
	}

	public float getTime() {
		return decodeCounter(_timerFrameCount) / (float)TIMER_UPDATE_RATE;
	}

	/// <summary>
	/// 3725.5 s gives "1:02:05" and 75.3 s gives "01:15". Hours appear only from one hour on.
	/// </summary>
	public static string getTimeString(float time) {
        var totalCentiseconds = (int) (time * 100);
        var centiseconds = totalCentiseconds % 100;
        var seconds = (totalCentiseconds - centiseconds) / 100;
        var minutes = (seconds - seconds % 60) / 60;
        seconds %= 60;
        var hours = (minutes - minutes % 60) / 60;
        minutes %= 60;

        return hours > 0 ? $"{hours}:{minutes:00}:{seconds:00}" : $"{minutes:00}:{seconds:00}";
    }

	public string getTimeString() {
		return getTimeString(getTime());
	}
}
