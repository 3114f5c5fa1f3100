// Stand-in for UnityEngine.Gradient: the game only declares fields of this type.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
    }
}
