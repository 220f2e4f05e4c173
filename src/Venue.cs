using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

/// <summary>
/// Instantiatable Venue Info.
/// </summary>
[System.Serializable]
public class Venue
{
    /// <summary>
    /// Name of this venue.
    /// </summary>
    public string Name;
    /// <summary>
    /// Town where this venue is located.
    /// </summary>
    public Town town;
    /// <summary>
    /// Initialization data template.
    /// </summary>
    public VenueType type;
    /// <summary>
    /// Total cost to set up a performance (for flat payout venues).
    /// </summary>
    public float cost;
    /// <summary>
    /// Maximum number of attendees.
    /// </summary>
    public int capacity;
    /// <summary>
    /// If true, player is paid a flat amount out by the venue at the end of the gig (and the venue covers the equipment rentals during the show).
    /// Otherwise, the player receives gate payments (ticket sales) from bands letting the venue play
    /// </summary>
    public bool flatPayout;
    /// <summary>
    /// Payout for a venue with a flat pay-out.  Zero if not using flat pay-out.
    /// </summary>
    public float payout;
    /// <summary>
    /// The merchandise cut for selling to this venue (0.2 = 20% cut to the venue).
    /// </summary>
    public float merchCut;
    /// <summary>
    /// Cut of a single ticket in the venue (0.2 = 20% cut to the band collecting the
    /// ticket sale).
    /// </summary>
    public float bandGate;
    /// <summary>
    /// Venue gate (flat amount of each ticket taken by the venue)
    /// </summary>
    public float venueGate;
    /// <summary>
    /// Created only by the type-and-town constructor, after the offer values are set; venues loaded
    /// through FromJson or built blank keep it null.
    /// </summary>
    public NegotiationSession negotiation = null;

    /// <summary>
    /// Total ticket price for this venue (band gate and venue gate).
    /// </summary>
    /// <value>The ticket price.</value>
    public float TicketPrice
    {
        // With a flat payout, the band gate has been folded into the venue gate and zeroed, so
        // this still gives the full ticket price.
        get
        {
            return bandGate + venueGate;
        }
    }

    private int backgroundSpriteIndex = 0;
    /// <summary>
    /// Set only by the generating constructor and not saved, so a loaded venue uses location 0.
    /// </summary>
    private int locationIndex = 0;

    #region Serialization
        /// <summary>
        /// These keys are the saved-game format; renaming one makes older saves fail to load with a
        /// missing-key exception.
        /// </summary>
        private static string nameKey = "name";
        private static string townKey = "town";
        private static string typeKey = "type";
        private static string costKey = "cost";
        private static string capacityKey = "cap";
        private static string flatPayoutKey = "flatPayout";
        private static string payoutKey = "payout";
        private static string merchCutKey = "merchCut";
        private static string bandGateKey = "bandGate";
        private static string venueGateKey = "venueGate";
        private static string spriteKey = "bgIndex";

        /// <summary>
        /// Rebuilds a venue from the dictionary that ToJson produces. Every key must be present,
        /// and the town must already be on the player's map, or town comes back null.
        /// </summary>
        public static Venue FromJson(object jsonObj)
        {
            Venue venue = new Venue();
            Dictionary<string,object> vars = jsonObj as Dictionary<string,object>;

            venue.Name = (string) vars[nameKey];
            string townUniqueName = (string) vars[townKey];
            // Towns are matched by UniqueName, so that name must stay stable and unique across
            // saves.
            venue.town = Player.Instance.map.GameMap.Find(x => x.UniqueName == townUniqueName);
            venue.type = VenueType.FromKey((string) vars[typeKey]);
            venue.cost = Json.Single(vars[costKey]);
            venue.capacity = Json.Int32(vars[capacityKey]);
            venue.flatPayout = (bool) vars[flatPayoutKey];
            venue.payout = Json.Single(vars[payoutKey]);
            venue.merchCut = Json.Single(vars[merchCutKey]);
            venue.bandGate = Json.Single(vars[bandGateKey]);
            venue.venueGate = Json.Single(vars[venueGateKey]);
            // The negotiation session is not rebuilt here. The location follows the sprite index, as
            // in the generating constructor.
            venue.backgroundSpriteIndex = Json.Int32(vars[spriteKey]);
            venue.locationIndex = venue.backgroundSpriteIndex;

            return venue;
        }

        /// <summary>
        /// Convert the venue to a JSON object.
        /// </summary>
        /// <returns>The venue as a JSON object in the form of a .NET type.</returns>
        public object ToJson()
        {
            Dictionary<string,object> vars = new Dictionary<string, object>();

            vars[nameKey] = Name;
            // Throws if town is null, which FromJson produces when the town is not on the map.
            vars[townKey] = town.UniqueName;
            vars[typeKey] = type.ToKey();
            vars[costKey] = cost;
            vars[capacityKey] = capacity;
            vars[flatPayoutKey] = flatPayout;
            vars[payoutKey] = payout;
            vars[merchCutKey] = merchCut;
            vars[bandGateKey] = bandGate;
            vars[venueGateKey] = venueGate;
            vars[spriteKey] = backgroundSpriteIndex;

            return vars;
        }
    #endregion // Serialization

    /// <summary>
    /// Initializes a new blank instance of the <see cref="Venue"/> class.
    /// </summary>
    public Venue()
    {
        
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Venue"/> class.
    /// </summary>
    /// <param name="type">Type data for the venue to construct.</param>
    /// <param name="town">Town where the venue will be located.</param>
    public Venue(VenueType type, Town town)
    {
        this.Name = type.Name;
        this.town = town;
        this.type = type;
        // Unity's integer Random.Range excludes the upper bound, so the index is always a valid
        // sprite, provided the type has at least one sprite.
        this.backgroundSpriteIndex = Random.Range(0,type.sprites.Length);
        // Uses the sprite index as the location index, so type.locations needs at least as many
        // entries as type.sprites.
        this.locationIndex = this.backgroundSpriteIndex;

        // Rounds to three significant figures, e.g. a roll of 1234.7 becomes 1230.
        capacity = Mathf.RoundToInt(Mathfx.RoundSignificant(Random.Range(type.MinCapacity,type.MaxCapacity),3));
        venueGate = Random.Range(type.MinVenueGate, type.MaxVenueGate);

        if (Random.value < type.ChanceFlatPayout)
        {
            flatPayout = true;
            bandGate = Random.Range(type.MinBandGate, type.MaxBandGate);
            // Flat-payout venues take double the rolled merch cut, clamped to 1, e.g. a roll of
            // 0.3 gives 0.6.
            merchCut = Mathfx.RoundSignificant(Mathf.Clamp01(Random.Range(type.MinMerchCut,type.MaxMerchCut) * 2), 2);
            cost = 0;

            // calculate an estimated total ticket revenue from non-band attendees
            float percentNonBandAttendees = Random.Range(0.6f, 0.8f);
            float estAttendees = capacity * percentNonBandAttendees;
            float percentGoingTotal = 0.20f;
            // Example: capacity 500, 70% non-band attendees, band gate 10 gives 500 × 0.7 × 10 ×
            // 0.2 = 700.
            payout = Mathfx.RoundSignificant(estAttendees * bandGate * percentGoingTotal,3);

            // Payout is fixed above using the band gate, so the gate has to be moved into the
            // venue gate only afterwards. The total ticket price stays the same.
            venueGate = venueGate + bandGate;
            bandGate = 0;
        }
        else
        {
            flatPayout = false;
            // band gate should be static until we allow the player to negotiate it
            bandGate = (type.MinBandGate + type.MaxBandGate) / 2;
            merchCut = Mathfx.RoundSignificant(Random.Range(type.MinMerchCut, type.MaxMerchCut), 2);
            // Cost is rounded to a multiple of 0.5 with two significant figures.
            cost = Mathfx.RoundSignificantFraction(Random.Range(type.MinCost, type.MaxCost),0.5f, 2);
            payout = 0;
        }

        // Need to instantiate after the other values are set so that the negotiation object can read the correct offer values.
        negotiation = new NegotiationSession(this);
    }

    /// <summary>
    /// Return the appropriate background sprite.
    /// </summary>
    /// <returns>The background sprite.</returns>
    public Sprite GetBackgroundSprite()
    {
        // A negative index, or a null sprite array from a type, is not handled here.
        if (backgroundSpriteIndex < type.sprites.Length)
        {
            return type.sprites[backgroundSpriteIndex];
        }
        Debug.LogWarning("Invalid background sprite index " + backgroundSpriteIndex + " for type " + type.Name);
        return null;
    }

    /// <summary>
    /// Return the location of this venue.
    /// </summary>
    /// <value>The location.</value>
    public Location LocationSO
    {
        get
        {
            // Throws if type.locations is shorter than the sprite list used to pick locationIndex.
            return type.locations[locationIndex];
        }
    }

    /// <summary>
    /// Calculate the total revenue from the venue's ticket sales (band gate only).
    /// </summary>
    /// <param name="attendees">Number of attendees for this venue.</param>
    /// <returns>Revenue generated by the attendees.</returns>
    public float GetTicketSales(int attendees)
    {
        // Flat-payout venues pay through payout instead, and their band gate is zero anyway.
        if (flatPayout)
        {
            return 0;
        }
        
        return attendees * bandGate;
    }
}
