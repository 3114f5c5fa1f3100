/*
 * Builds a name from one syllable picked from each of three editable lists. Seeding makes it
 * repeatable: the same seed and the same lists always give the same name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

[CreateAssetMenu(fileName = "RandomNames", menuName = "Config/RandomNameGenerator")]
public class RandomNameGenerator : ScriptableObject
{
    [Tooltip("Syllables which will create beginning of the celestial names")]
    public List<string> PrefixSyllables = new List<string>() { "RA", "DE", "SUN", "YAK" };

    [Tooltip("Syllables, which will create middle part of the celestial names")]
    public List<string> MidSyllables = new List<string>() { "MEM", "ORI", "MON", "KAS" };

    [Tooltip("Syllables, which will create ending of the celestial names")]
    public List<string> PostfixSyllables = new List<string>() { "YUN", "YIN", "OK'H", "AAR" };

    public string GetRandomName(int seed)
    {
        // Reseeds Unity's global random state, so any Random calls made afterwards elsewhere also
        // follow this seed.
        Random.InitState(seed);
        StringBuilder sb = new StringBuilder();

        // An empty list is skipped, so if all three lists are empty the result is an empty string.
        // With the defaults, one possible result is RA + MEM + YUN = RAMEMYUN.
        if (PrefixSyllables.Count > 0)
        {
            // The int overload of Random.Range excludes its upper bound, so the index stays within
            // 0..Count-1.
            sb.Append(PrefixSyllables[Random.Range(0, PrefixSyllables.Count)]);
        }

        if (MidSyllables.Count > 0)
        {
            sb.Append(MidSyllables[Random.Range(0, MidSyllables.Count)]);
        }

        if (PostfixSyllables.Count > 0)
        {
            sb.Append(PostfixSyllables[Random.Range(0, PostfixSyllables.Count)]);
        }

        return sb.ToString();
    }
}
