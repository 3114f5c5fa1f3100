/*
 * Saves and restores the BoxCollider's footprint as eight bytes, size.x then size.z, each a float
 * in BitConverter's native byte order; size.y is left untouched.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class FloorColliderEntity : MonoBehaviour, IEntity
{
    public byte[] SerializeEntityObject()
    {
        BoxCollider boxCollider = GetComponent<BoxCollider>();
        byte[] serializedData = new byte[2 * sizeof(float)];

        Array.Copy(BitConverter.GetBytes(boxCollider.size.x), 0, serializedData, 0, sizeof(float));
        Array.Copy(BitConverter.GetBytes(boxCollider.size.z), 0, serializedData, sizeof(float), sizeof(float));

        return serializedData;
    }

    public void DeserializeEntityObject(byte[] serializedData)
    {
        BoxCollider boxCollider = GetComponent<BoxCollider>();

        Vector3 size = boxCollider.size;
        // Expects at least eight bytes; e.g. a saved 4 by 6 footprint restores x = 4 and z = 6.
        size.x = BitConverter.ToSingle(serializedData, 0);
        size.z = BitConverter.ToSingle(serializedData, sizeof(float));

        boxCollider.size = size;
    }
}
