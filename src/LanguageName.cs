/*
 * Holds one language's short code, its name in its own language, and whether the picker lists it.
 */
using UnityEngine;


public class LanguageName {
    public string ShortName;
    public string LocalName;
    public bool ShownInList;

     public LanguageName(string InShortName, string InLocalName, bool InShownInList) {
        ShortName = InShortName;
        LocalName = InLocalName;
        ShownInList = InShownInList;
    }
}
