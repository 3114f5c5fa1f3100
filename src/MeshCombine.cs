using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class MeshCombine : MonoBehaviour
{
	public static bool MergingEnabled = true;

	/// <summary>
	/// When set, TransitionManager collects the combiners and Start skips merging here.
	/// </summary>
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
		// Meshes are baked relative to this transform, and each combined object copies its local
		// pose under the same parent.
		Matrix4x4 worldToLocalMatrix = base.transform.worldToLocalMatrix;
		Dictionary<Material, List<CombineInstance>> dictionary = new Dictionary<Material, List<CombineInstance>>();
		MeshRenderer[] componentsInChildren = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer meshRenderer in componentsInChildren)
		{
			Material[] sharedMaterials = meshRenderer.sharedMaterials;
			foreach (Material material in sharedMaterials)
			{
				if ((bool)material && !dictionary.ContainsKey(material))
				{
					dictionary.Add(material, new List<CombineInstance>());
				}
			}
		}
		MeshFilter[] componentsInChildren2 = GetComponentsInChildren<MeshFilter>();
		foreach (MeshFilter meshFilter in componentsInChildren2)
		{
			if (!(meshFilter.sharedMesh == null))
			{
				CombineInstance item = default(CombineInstance);
				item.mesh = meshFilter.sharedMesh;
				item.transform = worldToLocalMatrix * meshFilter.transform.localToWorldMatrix;
				// Merges by each filter's first material, so later submeshes are left out.
				if ((bool)meshFilter.GetComponent<Renderer>().sharedMaterial)
				{
					dictionary[meshFilter.GetComponent<Renderer>().sharedMaterial].Add(item);
				}
				meshFilter.GetComponent<Renderer>().enabled = false;
			}
		}
		List<Transform> list = new List<Transform>();
		foreach (Material key in dictionary.Keys)
		{
			GameObject gameObject = new GameObject(CombinedMeshContainerName + " [" + key.name + "]");
			// The combined objects are siblings, as this object and its children are destroyed at
			// the end.
			gameObject.transform.SetParent(base.transform.parent);
			gameObject.transform.localPosition = base.transform.localPosition;
			gameObject.transform.localRotation = base.transform.localRotation;
			gameObject.transform.localScale = base.transform.localScale;
			list.Add(gameObject.transform);
			// Each combined mesh uses 16-bit indices by default, so a material group past 65535
			// vertices will not fit.
			Mesh mesh = gameObject.AddComponent<MeshFilter>().mesh;
			mesh.CombineMeshes(dictionary[key].ToArray());
			MeshRenderer meshRenderer2 = gameObject.AddComponent<MeshRenderer>();
			meshRenderer2.material = key;
			if (key.name.Contains("Glass"))
			{
				meshRenderer2.receiveShadows = false;
				meshRenderer2.shadowCastingMode = ShadowCastingMode.Off;
			}
			gameObject.layer = base.gameObject.layer;
		}
		Collider[] componentsInChildren3 = GetComponentsInChildren<Collider>();
		Transform transform = null;
		if (list.Count > 0)
		{
			transform = list[0];
		}
		for (int j = 0; j < componentsInChildren3.Length; j++)
		{
			// Colliders move under the first combined object, or to the scene root if none exist,
			// so they survive the destroy below.
			componentsInChildren3[j].transform.SetParent(transform);
			componentsInChildren3[j].name = "Collider";
			MeshRenderer component = componentsInChildren3[j].GetComponent<MeshRenderer>();
			MeshFilter component2 = componentsInChildren3[j].GetComponent<MeshFilter>();
			if ((bool)component)
			{
				Object.Destroy(component);
			}
			if ((bool)component2)
			{
				Object.Destroy(component2);
			}
		}
		Object.Destroy(base.gameObject);
	}
}
