/*
 * Exposes a Profile property that always reads as an empty JSON object and ignores assignments.
 */
using UnityEngine;

namespace peltavik.helper {

    public class QSProfileProvider : MonoBehaviour {

        public string Profile {
            get {
                return "{}";
            }

            set {}
        }
    }
}
