/*
 * Looks up the player gun's renderers and the collider, and builds a raycast mask of every layer
 * except InvisibleCollider and Ignore Raycast.
 */
using UnityEngine;


public class ShadowHandler : MonoBehaviour
{
    public Vector3 RayDir;
    public Color ShadowColor;
    public Color White;
    public GameObject Player;
    public GameObject playerGun;
    Color TempColor = new Color(1, 1, 1, 1);

    private SkinnedMeshRenderer _playerMeshRenderer;
    private MeshRenderer[] _playerGunRenderers;
    private Collider _playerCollider;
    private int _layerMask;

	void Start ()
	{
	    _playerGunRenderers = playerGun.GetComponentsInChildren<MeshRenderer>();
	    _playerCollider = GetComponent<Collider>();
	    _layerMask = 1 << LayerMask.NameToLayer("InvisibleCollider");
	    _layerMask |= 1 << LayerMask.NameToLayer("Ignore Raycast");
	    // Inverting the two-layer mask selects all other layers.
	    _layerMask = ~_layerMask;
	}

	void Update () {

	}

}
