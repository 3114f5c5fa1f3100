using UnityEngine;
using Random = System.Random;

/// <summary>
/// Runs in edit mode too, so the effect shows in the editor.
/// </summary>
[ExecuteInEditMode]
public class VignetteCameraEffect : MonoBehaviour
{
	private static readonly int MaskSize = Shader.PropertyToID("_MaskSize");
	private static readonly int MaskTex = Shader.PropertyToID("_MaskTex");
	private static readonly int ColorItensity = Shader.PropertyToID("_ColorItensity");
	
	public float intensity;
	public float maskSize;
	public Texture2D maskOfEffect;

	public Color colorOfTheScreen;
	private Material material;

	// Creates a private material used to the effect
	void Awake()
	{
		// Each component gets its own material, so changing its color doesn't affect other
		// instances. Size and mask are set only here, so later edits to them have no effect.
		material = new Material(Shader.Find("Custom/VignetteShader"));
		material.SetFloat(MaskSize, maskSize);
		material.SetTexture(MaskTex, maskOfEffect);
	}

	// Postprocess the image
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// If intensity is zero or there is no material, the scene is copied through unchanged.
		if (intensity == 0 || material == null)
		{
			Graphics.Blit(source, destination);
			return;
		}

		// The sine's phase moves 10 radians per second. The floor of 0.7 means the pulse swings
		// only between 0.7 and 1.0 of full strength, then is scaled by the color's alpha and by
		// intensity.
		Color colorItensity = colorOfTheScreen * colorOfTheScreen.a * Mathf.Max(0.7f, Mathf.Sin(intensity + Time.time / 0.1f)) * intensity;
		material.SetColor(ColorItensity, colorItensity);
		Graphics.Blit(source, destination, material);
	}
}
