/*
 * Pulses the object's scale around its starting scale and, when an Image or Text sits on the same
 * object, fades that component's alpha. The colour is taken once in Start, from the Text if both
 * components are present.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScalePulse : MonoBehaviour {

	public float amount;
	public float alpha;
	public float alphaSpeed;
	public float alphaOffset;

	private Image _image;
	private Text _text;
	private Color _color;
	private Vector3 originalScale;

	// Use this for initialization
	void Start () {
		originalScale = transform.localScale;

		_image = GetComponent<Image>();
		_text = GetComponent<Text>();
		if (_image) {
			_color = _image.color;
		}
		if (_text) {
			_color = _text.color;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// sin(5t)/(2π) ranges over about ±0.159, so with amount 1 the scale swings from about 0.84
		// to 1.16 of the original.
		var newScale = (1.0f + Mathf.Sin(Time.time * 5f) / (Mathf.PI * 2) * amount);
		transform.localScale = originalScale * newScale;

		if (_image || _text) {
			// Alpha drops from 1 to 1 − alpha at the sine peaks; with alpha 0.5 it swings between
			// 0.5 and 1.
			_color.a = (1.0f - Mathf.Abs(Mathf.Sin(Time.time * alphaSpeed + alphaOffset) * alpha));
			if (_image) {
				_image.color = _color;
			}
			if (_text) {
				_text.color = _color;
			}
		}
	}
}
