// Stand-in for the UI package's Localization: `key = value` lines from a text resource named by the language.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    static string current;
    static Dictionary<string, string> values = new Dictionary<string, string>();

    /// <summary>Setting it loads the TextAsset of that name from Resources.</summary>
    public static string language
    {
        get { return current; }
        set
        {
            current = value;
            values = new Dictionary<string, string>();
            foreach (string line in Resources.Load<TextAsset>(value).text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq < 0)
                    continue;
                values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            }
        }
    }

    /// <summary>The value for key, or the key itself (with a warning) when there is none.</summary>
    public static string Get(string key)
    {
        string value;
        if (values.TryGetValue(key, out value))
            return value;
        Debug.LogWarning("Localization key not found: " + key);
        return key;
    }
}
