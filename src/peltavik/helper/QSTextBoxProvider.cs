/*
 * Empty MonoBehaviour that requires a RectTransform on its GameObject and declares no members.
 */
using UnityEngine;
using TMPro;

namespace peltavik.helper {
    [RequireComponent(typeof(RectTransform))]
    public class QSTextBoxProvider : MonoBehaviour {
    }
}
