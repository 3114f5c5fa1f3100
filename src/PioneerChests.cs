/*
 * Config asset holding a list of token chests, plus a serializable record of chest reward amounts
 * per level and planet.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewPioneerChests", menuName = "Config/PioneerChests")]
public class PioneerChests : ScriptableObject
{
    public List<TokenCurrencyChest> Chests;
}

[System.Serializable]
public class ChestRewardScalling
{
    public int PioneerLevel;
    public int PlanetNumber;
    public int DisplayedCardsAmount;
    public int CoinsAmount;
    public int TotalTokenAmount;
}
