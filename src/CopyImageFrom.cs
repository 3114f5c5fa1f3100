using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shares the source texture once at Start; later changes to the original are not followed.
/// </summary>
public class CopyImageFrom : MonoBehaviour
{
    public RawImage      OriginalImage;
    public RawImage      CopiedImage;
	// Use this for initialization
	void Start () {
        CopiedImage.texture=OriginalImage.texture;
	}
	
	// Update is called once per frame
	void Update ()
	{


	}
}
