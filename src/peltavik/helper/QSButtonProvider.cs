/*
 * Sealed QSButtonBase subclass that requires a RectTransform on its GameObject and adds no
 * members.
 */
using UnityEngine;

namespace peltavik.helper {
    [RequireComponent(typeof(RectTransform))]
    public sealed class QSButtonProvider : QSButtonBase
    {
    }
}
