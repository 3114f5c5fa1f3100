/*
 * Serializable button screen rectangles and a list wrapper, shaped for JsonUtility serialization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BtnInfo
{
    public string name;
    public float positionX;
    public float positionY;
    public float width;
    public float height;
}

[Serializable]
public class GameBtnInfos
{
    public List<BtnInfo> infos;
}
