/*
 * Declares an abstract, empty MonoBehaviour base with no members.
 */
using UnityEngine;

namespace peltavik.helper {
    public abstract class QSCommandHandler : MonoBehaviour {
    }
}
