/*
 * Defines the serialized gear entries and the singleton asset that lists them. Each GearType looks
 * up its localized text on every access. Its description fills the first placeholder with the band
 * name, or with a default phrase.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class GearType {
    [UnityEngine.SerializeField]
    private string nameKey;
    [UnityEngine.SerializeField]
    private string descriptionKey;
    [UnityEngine.SerializeField]
    private float cost;
    [UnityEngine.SerializeField]
    private UnityEngine.Sprite sprite;
    [UnityEngine.SerializeField]
    private int gearLevel;

    public string Name {
        get { return Localization.Get(nameKey); }
    }

    public string Description {
        get { return string.Format(Localization.Get(descriptionKey), Player.Instance.GetBandNameWithDefaultName("your artists")); }
    }

    public float Cost {
        get { return cost; }
    }

    public UnityEngine.Sprite Sprite {
        get { return sprite; }
    }

    public int GearLevel {
        get { return gearLevel; }
    }
}

public class GearTypes : ScriptableSingleton<GearTypes> {
    [UnityEngine.SerializeField]
    private List<GearType> types = new List<GearType>();

    public IList<GearType> Types {
        // Callers get a read-only wrapper, so they cannot add or remove entries through it.
        get { return types.AsReadOnly(); }
    }

    public GearType GetMinimumGearForLevel(int gearLevel) {
        // Returns the first entry in list order whose level is at least the requested one, or null
        // if there is none. For example, with levels 1, 3, 5 and a request of 2, it returns the
        // level-3 entry.
        return types.Find(x => x.GearLevel >= gearLevel);
    }
}
