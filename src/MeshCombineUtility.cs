/*
 * Builds one new mesh named "Combined Mesh" from an array of meshes and their matrices.
 */
using UnityEngine;

public class MeshCombineUtility
{
	public struct MeshInstance
	{
		public Mesh mesh;

		public int subMeshIndex;

		public Matrix4x4 transform;
	}

	public static Mesh Combine(MeshInstance[] _combines)
	{
		Mesh mesh = new Mesh();
		mesh.name = "Combined Mesh";
		CombineInstance[] combineInstances = new CombineInstance[_combines.Length];
		// Each entry's mesh and matrix go into the matching CombineInstance slot, one to one.
		for (int i = 0; i < _combines.Length; i++)
		{
			combineInstances[i].mesh = _combines[i].mesh;
			combineInstances[i].transform = _combines[i].transform;
		}
		mesh.CombineMeshes(combineInstances);
		return mesh;
	}
}
