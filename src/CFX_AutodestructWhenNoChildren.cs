using UnityEngine;

/// <summary>
/// Add to root of a gameObject to destroy when all children gameObjects have themselves been destroyed.
/// </summary>
public class CFX_AutodestructWhenNoChildren : MonoBehaviour
{
    void Update()
    {
        // This also fires on the first frame if the object starts with no children.
        if (transform.childCount == 0)
            Destroy(gameObject);
    }
}
