/*
 * A serializable list entry holding one color, and the list config that stores such entries.
 */
using UnityEngine;

[System.Serializable]
public class ColorSpecs : IListItem<ColorIds> {
    public Color color;
}

public class ColorConfig : ListConfig<ColorSpecs, ColorIds> {

}
