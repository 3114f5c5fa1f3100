/*
 * Serves only as a container for the MapEffect enum, naming flame and smoke.
 */
using UnityEngine;

public class Map3DEffects
{
    public enum MapEffect
    {
        FLAME,
        SMOKE
    }
}
