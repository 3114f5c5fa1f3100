using UnityEngine;

/// <summary>
/// Has no behaviour; the empty Start and Update still get called by Unity.
/// </summary>
public class BulletHitSound : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
