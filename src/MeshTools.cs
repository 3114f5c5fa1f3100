/*
 * Merges mesh vertices that lie within a squared-distance threshold of each other. It sorts the
 * vertices into a uniform grid of cubic cells bucketStep wide, remaps every triangle index to the
 * kept vertex, and rewrites the mesh with those vertices and triangles only. Normals are then
 * recalculated. Mesh.Clear drops other vertex data such as UVs, and this code does not restore it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshTools : MonoBehaviour {

public Mesh mesh;
/// <summary>
/// Compared with squared distance: 0.0001 merges vertices closer than 0.01 units.
/// </summary>
public float threshold;
public float bucketStep;

	// Use this for initialization
	public void Start () {
		
	}

    public void AutoWeld(Mesh mesh) 
	{
		Vector3[] old_vertices = mesh.vertices;
		Vector3[] new_vertices = new Vector3[old_vertices.Length];
		int[] old2new = new int[old_vertices.Length];
		int newSize = 0;


		//Find AABB
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		for (int i = 0; i < old_vertices.Length; i++) {
			if (old_vertices[i].x < min.x) 
					min.x = old_vertices[i].x;
			if (old_vertices[i].y < min.y) 
					min.y = old_vertices[i].y;
			if (old_vertices[i].z < min.z) 
					min.z = old_vertices[i].z;
			if (old_vertices[i].x > max.x) 
					max.x = old_vertices[i].x;
			if (old_vertices[i].y > max.y) 
					max.y = old_vertices[i].y;
			if (old_vertices[i].z > max.z) 
					max.z = old_vertices[i].z;
		}

		//Make cubic buckets, each with dimensions "bucketStep"
		int bucketSizeX = Mathf.FloorToInt((max.x - min.x) / bucketStep) + 1;
		// The floor plus one keeps the maximum in range: an extent of 2.5 with step 1 gives 3
		// cells, and the farthest vertex falls in index 2.
		int bucketSizeY = Mathf.FloorToInt((max.y - min.y) / bucketStep) + 1;
		int bucketSizeZ = Mathf.FloorToInt((max.z - min.z) / bucketStep) + 1;
		List<int>[,,] buckets = new List<int>[bucketSizeX, bucketSizeY, bucketSizeZ];

		//Make new vertices
		for (int i = 0; i < old_vertices.Length; i++) {
			//Determine which bucket it belongs to
			int x = Mathf.FloorToInt((old_vertices[i].x - min.x) / bucketStep);
			int y = Mathf.FloorToInt((old_vertices[i].y - min.y) / bucketStep);
			int z = Mathf.FloorToInt((old_vertices[i].z - min.z) / bucketStep);

			//Check to see if it's already been added
			if (buckets[x, y, z] == null)
					buckets[x, y, z] = new List<int>(); //Make buckets lazily

			// Only the vertex's own cell is searched, so a near match just across a cell boundary
			// is kept as a separate vertex.
			bool found = false;
			for (int j = 0; j < buckets[x, y, z].Count; j++) {
				Vector3 to = new_vertices[buckets[x, y, z][j]] - old_vertices[i];
				if (Vector3.SqrMagnitude(to) < threshold) {
					// The first kept vertex within the threshold wins, and the comparison uses
					// that kept position rather than other merged originals.
					old2new[i] = buckets[x, y, z][j];
					found = true;
					break; //Skip to next old vertex if this one is already there
				}
			}

			if (found)
				continue;

			//Add new vertex
			new_vertices[newSize] = (old_vertices[i]);
			buckets[x, y, z].Add(newSize);
			old2new[i] = newSize;
			newSize++;
		}

		//Make new triangles
		int[] old_tris = mesh.triangles;
		// Triangle count is unchanged; a triangle whose corners merged stays in the list with
		// repeated indices.
		int[] new_tris = new int[old_tris.Length];
		for (int i = 0; i < old_tris.Length; i++) {
			new_tris[i] = old2new[old_tris[i]];
		}

		// Trims the working array down to the newSize vertices that were kept.
		Vector3[] vertices = new Vector3[newSize];
		for (int i = 0; i < newSize; i++)
			vertices[i] = new_vertices[i];

		// Clearing first removes the old vertex and triangle data before the smaller vertex array
		// is assigned.
		mesh.Clear();
		mesh.vertices = vertices;
        mesh.triangles = new_tris;
		
		mesh.RecalculateNormals();
    }

}
