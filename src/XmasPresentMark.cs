/*
 * An empty component with no fields or methods; it adds no behaviour of its own.
 */
using UnityEngine;

public class XmasPresentMark : MonoBehaviour
{
}
