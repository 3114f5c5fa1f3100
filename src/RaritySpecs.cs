using UnityEngine;

[System.Serializable]
public class RaritySpecs : IListItem<RarityIds> {
    /// <summary>
    /// Entry i is the cards (tokens) needed to upgrade from level i to i + 1. Levels past the table
    /// use its last entry.
    /// </summary>
    public int[] CardsRequiredForLevel;
    /// <summary>
    /// Entry i is the coin price of the upgrade from level i to i + 1.
    /// </summary>
    public int[] PriceForLevel;
    /// <summary>
    /// Entry i is the player XP given for the upgrade from level i to i + 1.
    /// </summary>
    public int[] XpGainForLevel;

    [Header("Colours")]
    public Color LightColour = Color.white;
    public Color MediumColour = Color.white;
    public Color DarkColour = Color.white;

    [Header("Card reveal sounds")]
    public SoundIds ShowSoundId = SoundIds.SOUND_SHOW_TOKEN_COMMON;
    public SoundIds AdditionalSoundId = SoundIds.SOUND_NONE;
    public SoundIds AdditionalDelayedSoundId = SoundIds.SOUND_NONE;
    /// <summary>
    /// Seconds before AdditionalDelayedSoundId plays; 0 or less means it does not play.
    /// </summary>
    public float DelayOfTheSound;

    public int getRequiredTokensAtLevel(int level) {
        return getAtLevel(CardsRequiredForLevel, level);
    }

    public int getPriceAtLevel(int level) {
        return getAtLevel(PriceForLevel, level);
    }

    public int getXpGain(int level) {
        return getAtLevel(XpGainForLevel, level);
    }

    public string getRarityString() {
        return Localizer.text("RARITY_" + id);
    }

    /// <summary>
    /// The level is clamped into the table, so a level past the end reads the last entry and a
    /// negative one the first.
    /// </summary>
    private static int getAtLevel(int[] table, int level) {
        return table[Mathf.Clamp(level, 0, table.Length - 1)];
    }
}
