/*
 * Asset that holds one Color, created from the Create menu under Scriptable Object Variables.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "New Color Variable", menuName = "Scriptable Object Variables/Color")]
public class ScriptableObjectColorVariable : ScriptableObject
{
    public Color Value;
}
