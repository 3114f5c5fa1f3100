/*
 * Each frame, writes unscaled time at rates 0.05, 1, 2 and 3 into the x, y, z and w parts of
 * _UnscaledTime on every listed material.
 */
using UnityEngine;

public class UnscaledTimeShaderHelper : MonoBehaviour
{
    static readonly int UnscaledTime = Shader.PropertyToID("_UnscaledTime");
	public Material[] materials;

	void Update ()
	{
		for (int i = 0; i < materials.Length; i++) {
			materials [i].SetVector(UnscaledTime, 
				new Vector4(
				    Time.unscaledTime * 0.05f,
					Time.unscaledTime,
					Time.unscaledTime * 2.0f,
					Time.unscaledTime * 3.0f));
		}
	}
}
