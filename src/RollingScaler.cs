/*
 * Grows the object's scale by 0.01 on each axis every frame; reset restores the scale captured in
 * Start.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class RollingScaler : MonoBehaviour, IResetable
{

	/// <summary>
	/// Null until Start runs, so reset does nothing before then.
	/// </summary>
	private Vector3? _startingScale;

	void Start () {
		_startingScale = transform.localScale;
	}

	void LateUpdate () {
		float amount = 0.01f;
		transform.localScale = transform.localScale + new Vector3(amount, amount, amount);
	}

	public void reset() {
		if (_startingScale != null) {
			transform.localScale = (Vector3)_startingScale;
		}
	}
}
