/*
 * Abstract MonoBehaviour base for button components, holding only a private serialized
 * CheckVisibility flag.
 */
using UnityEngine;

namespace peltavik.helper
{
    public abstract class QSButtonBase : MonoBehaviour
    {
        [SerializeField] private bool CheckVisibility;
    }
}
