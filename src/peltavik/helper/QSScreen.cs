/*
 * MonoBehaviour holding only a private serialized ScreenName string set in the Inspector.
 */
using UnityEngine;

namespace peltavik.helper {
    public class QSScreen : MonoBehaviour
    {
        [SerializeField] private string ScreenName;
    }
}
