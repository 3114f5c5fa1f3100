/*
 * Keeps the GameObject carrying this component alive across scene loads.
 */
using UnityEngine;

public class NotDestroyThis : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
