using UnityEngine;

public class MeshCombineUtility
{
	public struct MeshInstance
	{
		public Mesh mesh;

		public int subMeshIndex;

		public Matrix4x4 transform;
	}

	/// <summary>
	/// subMeshIndex is not copied, so each combine uses submesh 0.
	/// </summary>
	public static Mesh Combine(MeshInstance[] _combines)
	{
		Mesh mesh = new Mesh();
		mesh.name = "Combined Mesh";
		CombineInstance[] array = new CombineInstance[_combines.Length];
		for (int i = 0; i < _combines.Length; i++)
		{
			array[i].mesh = _combines[i].mesh;
			array[i].transform = _combines[i].transform;
		}
		mesh.CombineMeshes(array);
		return mesh;
	}
}
