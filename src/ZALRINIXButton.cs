/*
 * Plain data component holding a button's name, suffix and integer id, with no behaviour.
 */
using UnityEngine;
using UnityEngine.Events;

public class ZALRINIXButton : MonoBehaviour
{
    public string buttonName;

    public string buttonSuffix;

    public int id;
}
