using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Contains functions needed for procedurally generating venues at a specific location
/// </summary>
public static class VenueGenerator
{
    /// <summary>
    /// Generates the venues.
    /// </summary>
    /// <returns>The venues.</returns>
    /// <param name="town">Town.</param>
    public static List<Venue> GenerateVenues(Town town)
    {
        // Each eligible type produces exactly one venue, so a town can never hold two venues of
        // the same type.
        List<Venue> retList = new List<Venue>();

        // Read once before the loop, so every venue in one call comes from the same pool, either
        // bail-out or regular.
        bool isBailout = UseBailoutVenues;

        foreach(VenueType type in VenueTypes.Instance.Types)
        {
            if (type.isBailoutVenue == isBailout)
            {
                if (CanSpawnVenueTypeInTown (type,town))
                {
                    retList.Add(new Venue(type,town));
                }
            }
        }

        return retList;
    }
    
    /// <summary>
    /// Gets a value indicating whether bail-out venues should be used.
    /// </summary>
    /// <value><c>true</c> if the player has some debt and needs some cash to pay off debt; otherwise, <c>false</c>.</value>
    private static bool UseBailoutVenues
    {
        get
        {
            // Find the minimum venue cost first..
            float minVenueCost = Mathf.Infinity;

            foreach(VenueType type in VenueTypes.Instance.Types)
            {
                if (!type.isBailoutVenue)
                {
                    // Uses each type's MaxCost, so the result is the smallest of the maximum
                    // costs. It stays at infinity if every type is a bail-out type.
                    minVenueCost = Mathf.Min(minVenueCost,type.MaxCost);
                }
            }

            // Then test
            return (minVenueCost >= Player.Instance.bank.Cash)
                    && !Player.Instance.bank.IsCreditAvailable;
        }
    }
    
    /// <summary>
    /// Determines if the specified venueType can spawn in town.
    /// </summary>
    /// <returns><c>true</c> if can spawn venue type in town the specified venueType town; otherwise, <c>false</c>.</returns>
    /// <param name="venueType">Venue type.</param>
    /// <param name="town">Town.</param>
    private static bool CanSpawnVenueTypeInTown(VenueType venueType,Town town)
    {
        // A town at exactly the minimum population qualifies.
        return town.Population >= venueType.MinPopulation;
    }
}
