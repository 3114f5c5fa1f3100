/*
 * Activates the entry in AllModels whose GameObject name equals the given name and deactivates the
 * rest, skipping null entries.
 */
using System;
using UnityEngine;

public class KeysRewardChestModelHandler : MonoBehaviour
{
    public GameObject[] AllModels;

    public void EnableByName(string ModelName)
    {
        for (int i = 0; i < AllModels.Length; i++)
        {
            if (AllModels[i] != null)
            {
                AllModels[i].SetActive(false);
                if (AllModels[i].name.Equals(ModelName))
                {
                    AllModels[i].SetActive(true);
                }
            }
        }
    }
}
