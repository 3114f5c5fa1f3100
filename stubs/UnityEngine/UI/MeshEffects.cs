// Stand-in for UnityEngine.UI.Shadow: a component the game only switches on and off; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Shadow : UIBehaviour
    {
    }
}
