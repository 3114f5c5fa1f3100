/*
 * Serializable record whose public fields describe one item; it has no behavior.
 */
using System;

[Serializable]
public class IapItem
{
    public string id;
    public string name;
    public string desc;
    public bool isConsumable;
    public float rmbPrice;
}
