/*
 * Shared list of mini-game patterns with lookup by name. The name dictionary is not serialized and
 * is built the first time GetPattern is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MiniGamePatternList : ScriptableSingleton<MiniGamePatternList>
{
    public List<MiniGamePattern> patterns = new List<MiniGamePattern>();
    [NonSerialized]
    private Dictionary<string, MiniGamePattern> patternDictionary;

    public static MiniGamePattern GetPattern(string patternName)
    {

        // Built only once, so patterns added to the list after the first lookup cannot be found by
        // name.
        if (Instance.patternDictionary == null)
        {
            Instance.BuildDictionary();
        }

        MiniGamePattern pattern = null;
        // An unknown name logs a warning and falls back to the first pattern in the list.
        if (Instance.patternDictionary.TryGetValue(patternName, out pattern))
        {
            return pattern;
        }
        Debug.LogWarning("Pattern '" + patternName + "' not found, falling back to '" + Instance.patterns[0].name + "'");
        return Instance.patterns[0];
    }

    void BuildDictionary()
    {
        patternDictionary = new Dictionary<string, MiniGamePattern>();
        foreach (var p in patterns)
        {
            // Assigning through the indexer means a later pattern with a duplicate name replaces
            // the earlier one.
            patternDictionary[p.name] = p;
        }
    }
}
