/*
 * MonoBehaviour that inherits the CheckVisibility flag from QSButtonBase and adds nothing.
 */
using UnityEngine;

namespace peltavik.helper
{
	public class QSButtonListElement : QSButtonBase
    {
    }
}
