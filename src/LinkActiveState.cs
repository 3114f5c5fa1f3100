/*
 * Mirrors this object's active state onto linkedObjects. Enabling this object activates them and
 * disabling it deactivates them, or the reverse when IsStateNegated is set.
 */
using UnityEngine;

public class LinkActiveState : MonoBehaviour
{
    public GameObject[] linkedObjects;
    public bool IsStateNegated;
    void Start()
    {
        for (int i = 0; i < linkedObjects.Length; i++)
        {
            linkedObjects[i].SetActive(gameObject.activeInHierarchy == !IsStateNegated);
        }
    }
    
    void OnEnable()
    {
        for (int i = 0; i < linkedObjects.Length; i++)
        {
            if (linkedObjects[i] != null)
            {
                linkedObjects[i].SetActive(!IsStateNegated);
            }
        }
    }
    void OnDisable()
    {
        for (int i = 0; i < linkedObjects.Length; i++)
        {
            if (linkedObjects[i] != null)
            {
                linkedObjects[i].SetActive(IsStateNegated);
            }
        }
    }
}
