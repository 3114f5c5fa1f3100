/*
 * Gives every child renderer whose first material name starts with "Color" one shared material
 * copy with a random vertical texture offset, then removes itself.
 */
using UnityEngine;

public class RandomColorAssigner : MonoBehaviour
{
	private static readonly int MainTex = Shader.PropertyToID("_MainTex");

	public void Awake()
	{
		Renderer[] componentsInChildren = GetComponentsInChildren<Renderer>();
		// Random.Range(0, 16) gives 0 to 15, so y is a multiple of 1/16 up to 0.9375; for example,
		// 5 gives 0.3125.
		float y = 0.0625f * Random.Range(0, 16);
		Material material = null;
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			for (int j = 0; j < componentsInChildren[i].sharedMaterials.Length; j++)
			{
				if (!componentsInChildren[i].sharedMaterial.name.StartsWith("Color"))
				{
					continue;
				}
				if (material == null)
				{
					// Reading material makes a copy, so only this object's renderers change.
					material = componentsInChildren[i].material;
					material.SetTextureOffset(MainTex, new Vector2(0f, y));
				}
				componentsInChildren[i].sharedMaterial = material;
			}
		}
		Object.Destroy(this);
	}
}
