/*
 * Builds random player names by joining two or three distinct words from a fixed pool. Each word
 * after the first must fit the characters left from a budget of twelve, and the first letter is
 * capitalised. The pool is a static list that GenerateNewPlayerName fills on first use, then hands
 * off to CreateNewName.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PlayerNameGenerator
{
    /// <summary>
    /// Shared by every call and filled only once; no word in it is longer than twelve characters,
    /// so the first pick always fits the budget.
    /// </summary>
    private static List<string> firstNameSyllables = new List<string>();

    private static void CreateListOfFirstNameSyllables()
    {
        //Add syllables to generate first part of your name

        firstNameSyllables.Add("magic");
        firstNameSyllables.Add("lethal");
        firstNameSyllables.Add("marvel");
        firstNameSyllables.Add("king");
        firstNameSyllables.Add("lord");
        firstNameSyllables.Add("sir");
        firstNameSyllables.Add("game");
        firstNameSyllables.Add("star");
        firstNameSyllables.Add("cherry");
        firstNameSyllables.Add("swag");
        firstNameSyllables.Add("annihilator");
        firstNameSyllables.Add("juicy");
        firstNameSyllables.Add("sweet");
        firstNameSyllables.Add("sugar");
        firstNameSyllables.Add("daddy");
        firstNameSyllables.Add("cosmic");
        firstNameSyllables.Add("galactic");
        firstNameSyllables.Add("rider ");
        firstNameSyllables.Add("super");
        firstNameSyllables.Add("hercules");
        firstNameSyllables.Add("bush");
        firstNameSyllables.Add("bunny");
        firstNameSyllables.Add("eagle");
        firstNameSyllables.Add("dragon");
        firstNameSyllables.Add("pie");
        firstNameSyllables.Add("doge");
        firstNameSyllables.Add("jenkins");
        firstNameSyllables.Add("soft");
        firstNameSyllables.Add("twin");
        firstNameSyllables.Add("lady");
        firstNameSyllables.Add("killer");
        firstNameSyllables.Add("almost");
    }

    private static string CreateNewName()
    {
        string playerName = "";
        // The integer overload excludes the upper bound, so this picks 2 or 3 words.
        int nameSyllables = Random.Range(2, 4);

        //Create list of available first name syllables and remove ones that are too long
        List<string> availableFirstNames = new List<string>(firstNameSyllables);

        //Max Name Lenght is 12 characters
        int lengthRemaining = 12;

        for (int i = 0; i < nameSyllables; i++)
        {
            //Syllable Chosing
            int selectedSyllable = Random.Range(0, availableFirstNames.Count);
            // Example: "magic" leaves 7 characters, which drops "galactic" and longer words.
            // "king" then leaves 3, so only "sir" or "pie" can follow, giving "Magickingsir" at
            // exactly 12.
            lengthRemaining -= availableFirstNames[selectedSyllable].Length;
            playerName += availableFirstNames[selectedSyllable];
            availableFirstNames.RemoveAt(selectedSyllable);

            //Remove Syllables non fitting for name
            for (int j = 0; j < availableFirstNames.Count; j++)
            {
                if (availableFirstNames[j].Length > lengthRemaining)
                {
                    // Stepping j back after RemoveAt makes sure the item that shifts into slot j
                    // is checked too.
                    availableFirstNames.RemoveAt(j);
                    j--;
                }
            }

            // This stops early when no word fits, so a name can have fewer words than
            // nameSyllables.
            if (availableFirstNames.Count <= 0) break;
        }
        // At least one word is always chosen, so the name is never empty. Remove(1) keeps only the
        // first character, which is uppercased and joined back to the rest.
        return playerName.Remove(1).ToUpper() + playerName.Substring(1);
    }

    public static string GenerateNewPlayerName()
    {
        // The pool is filled only while it is empty, so later calls don't add duplicate words.
        if (firstNameSyllables.Count <= 0)
        {
            CreateListOfFirstNameSyllables();
        }

        return CreateNewName();
    }
}
