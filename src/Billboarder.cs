/*
 * Copies a camera's rotation onto this object every LateUpdate so it faces the view. It falls back
 * to CameraMain.main when no camera is assigned or the assigned one has been destroyed.
 */
using UnityEngine;

public class Billboarder : MonoBehaviour
{
    public     Camera                                                    CameraToUse;

    // Use this for initialization
	void Start()
    {
        if (CameraToUse == null)
            CameraToUse = CameraMain.main;
	}
	
	// Update is called once per frame
    void LateUpdate()
    {
        // The rotation is written only when it differs. LateUpdate runs after every Update, so
        // camera movement made in Update this frame is already applied.
        if (CameraToUse != null && transform.rotation != CameraToUse.transform.rotation)
        {
            transform.rotation = CameraToUse.transform.rotation;
        }
        else
        {
            if (CameraToUse == null)
                CameraToUse = CameraMain.main;
        }
    }
}
