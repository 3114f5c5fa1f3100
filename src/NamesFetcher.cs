/*
 * Splits a text asset into one string per line with carriage returns removed, and returns that
 * same list each time; a missing asset gives an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class NamesFetcher
{
    private List<string> namesList;

    public NamesFetcher(TextAsset fileWithNames)
    {
        namesList = new List<string>();
        if (fileWithNames)
        {
            string[] rawNames = fileWithNames.text.Split('\n');
            foreach (string s in rawNames)
            {
                namesList.Add(s.Trim('\r'));
            }
        }
    }

    public List<string> getList()
    {
        return namesList;        
    }
}
