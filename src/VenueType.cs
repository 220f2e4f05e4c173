using UnityEngine;

/// <summary>
/// Template for generating venues: the ranges a venue's figures are rolled from, and what a town
/// and the band need before the type is offered.
/// </summary>
[System.Serializable]
public class VenueType
{
    public string Name;
    /// <summary>
    /// Bail-out venues are offered instead of the regular ones when the band is broke.
    /// </summary>
    public bool isBailoutVenue;
    /// <summary>
    /// Whether a gig here adds its attendance to the town's fan fatigue.
    /// </summary>
    public bool applyFanFatigue;

    public float MinCapacity;
    public float MaxCapacity;
    public float MinVenueGate;
    public float MaxVenueGate;
    public float MinBandGate;
    public float MaxBandGate;
    public float MinMerchCut;
    public float MaxMerchCut;
    public float MinCost;
    public float MaxCost;
    /// <summary>
    /// Chance (0 to 1) that a venue of this type pays a flat amount.
    /// </summary>
    public float ChanceFlatPayout;
    public float fanConversionRate;

    public int MinPopulation;
    public int MinGearToBook;
    public int MinFansToBook;

    /// <summary>
    /// One location per background sprite, matched by index.
    /// </summary>
    public Location[] locations;
    public Sprite[] sprites;

    /// <summary>
    /// Saved games store the type by its name.
    /// </summary>
    public string ToKey()
    {
        return Name;
    }

    /// <summary>
    /// The type in VenueTypes with that name, or null when none has it.
    /// </summary>
    public static VenueType FromKey(string key)
    {
        return VenueTypes.Instance.Types.Find(x => x.Name == key);
    }
}
