/*
 * Merges every child mesh into one new object per material, each placed like this object under the
 * same parent. It then moves the hierarchy's colliders under the first combined object and
 * destroys the original hierarchy. With the static PortionMerge off, merging runs by itself in
 * Start when MergingEnabled is set; with it on, Awake hands the component to TransitionManager
 * instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class MeshCombine : MonoBehaviour
{
	/// <summary>
	/// Static, so one value governs every instance; it is read only in Awake and Start.
	/// </summary>
	public static bool MergingEnabled = true;

	public static bool PortionMerge = false;

	public string CombinedMeshContainerName = "CombinedMesh";

	private void Awake()
	{
		if (PortionMerge)
		{
			TransitionManager.Instance.addMeshToCombine(this);
		}
	}

	private void Start()
	{
		if (MergingEnabled && !PortionMerge)
		{
			PerformMerging();
		}
	}

	public void PerformMerging()
	{
		Matrix4x4 worldToLocalMatrix = base.transform.worldToLocalMatrix;
		Dictionary<Material, List<CombineInstance>> instancesByMaterial = new Dictionary<Material, List<CombineInstance>>();
		// First pass: one bucket for every distinct non-null material on any child renderer,
		// including later material slots.
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer meshRenderer in meshRenderers)
		{
			Material[] sharedMaterials = meshRenderer.sharedMaterials;
			foreach (Material material in sharedMaterials)
			{
				if ((bool)material && !instancesByMaterial.ContainsKey(material))
				{
					instancesByMaterial.Add(material, new List<CombineInstance>());
				}
			}
		}
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		foreach (MeshFilter meshFilter in meshFilters)
		{
			if (!(meshFilter.sharedMesh == null))
			{
				CombineInstance item = default(CombineInstance);
				item.mesh = meshFilter.sharedMesh;
				// Mesh vertices end up in this object's local space, which the combined objects
				// copy below.
				item.transform = worldToLocalMatrix * meshFilter.transform.localToWorldMatrix;
				// Each mesh is filed under its renderer's first material only, and the renderer is
				// hidden either way. The filter's object must have a Renderer.
				if ((bool)meshFilter.GetComponent<Renderer>().sharedMaterial)
				{
					instancesByMaterial[meshFilter.GetComponent<Renderer>().sharedMaterial].Add(item);
				}
				meshFilter.GetComponent<Renderer>().enabled = false;
			}
		}
		List<Transform> combinedTransforms = new List<Transform>();
		foreach (Material key in instancesByMaterial.Keys)
		{
			GameObject combinedObject = new GameObject(CombinedMeshContainerName + " [" + key.name + "]");
			combinedObject.transform.SetParent(base.transform.parent);
			combinedObject.transform.localPosition = base.transform.localPosition;
			combinedObject.transform.localRotation = base.transform.localRotation;
			combinedObject.transform.localScale = base.transform.localScale;
			combinedTransforms.Add(combinedObject.transform);
			// Reading mesh on the new filter creates a fresh mesh to combine into.
			Mesh mesh = combinedObject.AddComponent<MeshFilter>().mesh;
			mesh.CombineMeshes(instancesByMaterial[key].ToArray());
			MeshRenderer combinedRenderer = combinedObject.AddComponent<MeshRenderer>();
			combinedRenderer.material = key;
			if (key.name.Contains("Glass"))
			{
				combinedRenderer.receiveShadows = false;
				combinedRenderer.shadowCastingMode = ShadowCastingMode.Off;
			}
			combinedObject.layer = base.gameObject.layer;
		}
		Collider[] colliders = GetComponentsInChildren<Collider>();
		Transform colliderParent = null;
		if (combinedTransforms.Count > 0)
		{
			colliderParent = combinedTransforms[0];
		}
		// Colliders move out before the root is destroyed so they survive it; with no combined
		// object, they go to the scene root.
		for (int j = 0; j < colliders.Length; j++)
		{
			colliders[j].transform.SetParent(colliderParent);
			colliders[j].name = "Collider";
			MeshRenderer colliderRenderer = colliders[j].GetComponent<MeshRenderer>();
			MeshFilter colliderFilter = colliders[j].GetComponent<MeshFilter>();
			if ((bool)colliderRenderer)
			{
				Object.Destroy(colliderRenderer);
			}
			if ((bool)colliderFilter)
			{
				Object.Destroy(colliderFilter);
			}
		}
		// Destroy is deferred to the end of the frame.
		Object.Destroy(base.gameObject);
	}
}
