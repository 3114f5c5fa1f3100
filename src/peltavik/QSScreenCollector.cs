/*
 * Declares an empty MonoBehaviour in the peltavik namespace with no members.
 */
using Newtonsoft.Json;
using peltavik;
using UnityEngine;

namespace peltavik
{
    public class QSScreenCollector : MonoBehaviour
    {
        
    }
}
