/*
 * Pulses a line's width around its starting multiplier and shows an optional Halo only while the
 * pulse is above zero.
 */
using UnityEngine;

public class LaserPulsation : MonoBehaviour
{
	public float Speed = 10f;

	public float Size = 0.3f;

	private Behaviour halo;

	private LineRenderer line;

	private float baseLineWidth;
	
	void Start ()
	{
		halo = GetComponent("Halo") as Behaviour;
		line = GetComponent<LineRenderer>();
		baseLineWidth = line.widthMultiplier;
	}

	void Update ()
	{
		float value = Mathf.Sin((Time.time + Mathf.Cos(Time.time)) * Speed);
		// With Size 0.3, the sine keeps the width between 0.7 and 1.3 times the base.
		line.widthMultiplier = baseLineWidth * (1 + value * Size);
		if (halo)
		{
			halo.enabled = value > 0f;
		}
	}
}
