/*
 * MonoBehaviour holding only a private serialized ListName string set in the Inspector.
 */
using UnityEngine;

namespace peltavik.helper {
    public class QSButtonListProvider : MonoBehaviour
    {
        [SerializeField] private string ListName;
    }
}
