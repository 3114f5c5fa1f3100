using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is used to show and hide effects that are displayed
/// in the 3d map for certain city tiles
/// </summary>
public class Map3DEffectsHandler : MonoBehaviour
{
    public List<GameObject> mapEffects;

    public void Show(CityMapTileEffect[] effects)
    {
        for (int i = 0; i < effects.Length; i++)
        {
            // Effects are matched by GameObject name, so each object in mapEffects must be named
            // exactly like its enum member.
            string effectName = Enum.GetName(typeof(Map3DEffects.MapEffect), effects[i].effect);
            GameObject effect = mapEffects.Find(x => x.name.Equals(effectName));

            // An unmatched effect only logs a warning, and Show never turns effects off.
            if (effect != null)
                effect.SetActive(true);
            else
                Debug.LogWarning("Effect " + effectName + " doesn't exist");
        }
    }
}
