/*
 * Holds tuning values for a decoration piece and its possible children. On Start, a piece whose
 * local X scale is below minColliderScale disables every collider on itself and on its children.
 */
using UnityEngine;

public class DecoPiece : MonoBehaviour {

	public float minScale;
	public float maxScale;

	[Tooltip("If scale is set smaller than this, collider is disabled if there is one")]
	public float minColliderScale;

	[Tooltip("The effect of this value depends on the weights of other deco pieces")]
	public float weight;

	[Tooltip("If you add child objects with colliders, this piece should also have a collider. Otherwise we might spawn collectibles in unreachable locations.")]
	public DecoPiece[] childObjects;
	public int maxChildren;
	public int maxChildDepth;
	public float childDistance;

	// Use this for initialization
	void Start () {
		float boundsMaxY = 0;
		Collider[] colliders = GetComponentsInChildren<Collider>();
		// Only the X scale is compared, so a piece scaled unevenly is judged by its X scale alone.
		if(transform.localScale.x < minColliderScale && colliders != null) {
			for(int i=0; i<colliders.Length; ++i) {
				colliders[i].enabled = false;
				if(colliders[i].bounds.max.y > boundsMaxY) {
					boundsMaxY = colliders[i].bounds.max.y;
				}
            }
        }
	}
}
