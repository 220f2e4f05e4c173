/*
 * Holds an ordered list of venues, prices the tour, and runs it one gig at a time. The route
 * starts and ends at the player's home town, and the travel cost per kilometre drops when one or
 * both ends of a leg are subsidized. StartTour makes this the saved active tour. The rhythm game
 * result for each gig goes to ResolveGig, which computes attendance, merch, fans and money,
 * applies them, shows the result, and then advances nextVenueIndex and the calendar. After the
 * last venue, the active tour is cleared and multi-venue tours show a summary.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

/// <summary>
/// A list of venues to perform at in a row. 
/// </summary>
public class Tour
{
    // Because this is defined in dollars/kilometer, we want this to be somewhat lower when the
    // units change.
    const float travelCostPerKilometerNoSubsidy = 0.25f;
    /// <summary>
    /// Half the unsubsidized rate, used when exactly one end of a leg is subsidized; the
    /// full-subsidy rate below is a quarter of it.
    /// </summary>
    const float travelCostPerKilometerPartialSubsidy = 0.125f;
    const float travelCostPerKilometerFullSubsidy = 0.0625f;

    public List<Venue> venues = new List<Venue>();
    /// <summary>
    /// Holds one result per played gig, in venue order, so index i belongs to venues[i]; FromJson
    /// relies on this to reattach venues.
    /// </summary>
    List<GigResult> gigResults = new List<GigResult>();

    /// <summary>
    /// Index of the venue to be played next, which also equals the number of gigs already played.
    /// </summary>
    public int nextVenueIndex;

    private static string venuesKey = "venues";
    private static string nextVenueIndexKey = "nextVenueIndex";
    private static string resultsKey = "results";

    public int Length { get { return venues.Count; } }

    /// <summary>
    /// Valid only while the tour is not Finished; after the last venue the index is out of range.
    /// </summary>
    public Venue currentVenue { get { return venues[nextVenueIndex]; } }

    public static Tour FromJson(object jsonObj)
    {
        if (jsonObj == null)
        {
            // A null save means there is no tour in progress.
            return null;
        }

        Dictionary<string, object> json = (Dictionary<string, object>)jsonObj;

        Tour tour = new Tour();

        foreach (var venueObj in json[venuesKey] as IList<object>)
        {
            tour.venues.Add(Venue.FromJson(venueObj));
        }

        tour.nextVenueIndex = Json.Int32(json[nextVenueIndexKey]);

        foreach (var result in json[resultsKey] as IList<object>)
        {
            tour.gigResults.Add(GigResult.FromJsonNoVenue(result));
            // Results are saved without their venue, so each one is reattached to the venue at the
            // same position.
            tour.gigResults[tour.gigResults.Count - 1].venue = tour.venues[tour.gigResults.Count - 1];
        }

        return tour;
    }

    public object ToJson()
    {
        Dictionary<string, object> obj = new Dictionary<string, object>();

        obj[venuesKey] = venues.Select(x => x.ToJson()).ToList();
        obj[nextVenueIndexKey] = nextVenueIndex;
        obj[resultsKey] = gigResults.Select(x => x.ToJsonNoVenue()).ToList();

        return obj;
    }

    #region cost calculations

    /// <summary>
    /// Gets the distance between two towns in kilometers, using Great Circle Navigation
    /// </summary>
    float DistanceBetweenTowns(Town one, Town two)
    {
        // SAME TOWN
        if (one == two)
        {
            // A leg within the same town has zero length.
            return 0f;
        }

        // Implementation of great circle distance.
        var distance = GreatCircleMath.HaversineDistance(one.Latitude * 0.017453292f, one.Longitude * 0.017453292f, two.Latitude * 0.017453292f, two.Longitude * 0.017453292f, 6371000f);
        // Note: Lat and Lon must be passed in radians, and the radius used must be in meters, which will make the result meters.
        return distance * (1f / 1000f);    // We want the result in kilometers, so convert.			
    }

    delegate float TourSumFunc(Town a, Town b);
    /// <summary>
    /// Run the sumFunc on each town pair that's traveled between on the tour, starting and ending at home
    /// </summary>
    float SumOverTourRoute(TourSumFunc sumFunc)
    {
        // An empty tour has no legs, and returning early also avoids reading venues[0].
        if (venues.Count == 0)
        {
            return 0;
        }

        // Legs run from home to the first venue, between consecutive venues, then from the last
        // venue back home; two venues A and B give home→A, A→B and B→home, three legs in all.
        float sum = sumFunc(Player.Instance.map.HomeTown, venues[0].town);

        for (int i = 0; i < venues.Count - 1; i++)
        {
            sum += sumFunc(venues[i].town, venues[i + 1].town);
        }

        sum += sumFunc(venues[venues.Count - 1].town, Player.Instance.map.HomeTown);

        return sum;
    }


    public float DistanceTravelled
    {
        get
        {
            return SumOverTourRoute(delegate (Town x, Town y) { return DistanceBetweenTowns(x, y); });
        }
    }

    public float VenueCosts
    {
        get
        {
            float cost = 0;

            foreach (Venue v in venues)
            {
                cost += v.cost;
            }

            return cost;
        }
    }

    public float TravelCosts
    {
        get
        {
            return SumOverTourRoute(delegate (Town a, Town b) { return TravelCostBetweenTowns(a, b); });
        }
    }

    /// <summary>
    /// For a 400 km leg, the cost is 400 × 0.25 = 100 when neither end is subsidized, 50 when one
    /// end is, and 25 when both are.
    /// </summary>
    public float TravelCostBetweenTowns(Town a, Town b)
    {
        float distance = DistanceBetweenTowns(a, b);

        if (a.SubsidizedTravel && b.SubsidizedTravel)
        {
            return distance * travelCostPerKilometerFullSubsidy;
        }
        else if (a.SubsidizedTravel || b.SubsidizedTravel)
        {
            return distance * travelCostPerKilometerPartialSubsidy;
        }
        else
        {
            return distance * travelCostPerKilometerNoSubsidy;
        }
    }

    public float TravelCostsNotIncludingSubsidies
    {
        get
        {
            // Prices the whole route at the unsubsidized rate, as the reference for
            // TravelSubsidies.
            return DistanceTravelled * travelCostPerKilometerNoSubsidy;
        }
    }

    public float TravelSubsidies
    {
        get
        {
            // The amount saved by subsidies; for a single 400 km leg with one subsidized end, this
            // is 100 − 50 = 50.
            return TravelCostsNotIncludingSubsidies - TravelCosts;
        }
    }


    public float TotalTourCosts
    {
        get
        {
            return VenueCosts + TravelCosts;
        }
    }

    #endregion
    #region basic functions

    /// <summary>
    /// For internal use. To start a tour after setting it up, use StartTour()
    /// </summary>
    /// <param name="venue"></param>
    public void AddVenue(Venue venue)
    {
        venues.Add(venue);
    }

    public override string ToString()
    {
        // Puts one venue name on each line, each followed by a newline.
        string toreturn = string.Empty;
        foreach (Venue v in venues)
        {
            toreturn = toreturn + v.Name + "\n";
        }
        return toreturn;
    }

    public GigResult LastGigResult
    {
        // Throws when no gig has been played yet.
        get { return gigResults[gigResults.Count - 1]; }
    }

    public bool Finished
    {
        get { return nextVenueIndex >= venues.Count; }
    }

    public bool FinalVenue
    {
        // True once the next venue is the last one; with three venues, this holds from index 2
        // onward.
        get { return nextVenueIndex >= venues.Count -1; }
    }

    public TourSummary GetSummary()
    {
        Debug.Log("BuildingSummary: Tour was " + gigResults.Count + " long.");

        TourSummary summary = new TourSummary();

        Dictionary<MerchType, int> merchSales = new Dictionary<MerchType, int>();

        foreach (GigResult r in gigResults)
        {
            summary.Performance += r.performance;
            summary.TotalFans += r.newFans;
            summary.TicketsSold += r.attendance;
            summary.PossibleTicketsSold += r.venue.capacity;
            // Ticket money is counted gross here, and the venue's cut is subtracted into
            // TicketIncome below.
            summary.MoneyFromTickets += r.attendance * r.venue.TicketPrice;
            summary.TicketVenueCut += r.venueCutFromTickets;
            summary.TotalEarned += r.payout;
            summary.MoneyFromMerchVenueCut += r.venueCutofMerchSales;

            foreach (var mt in r.merchSales)
            {
                // if we have that key, add to existing count
                if (merchSales.ContainsKey(mt.Key))
                {
                    merchSales[mt.Key] += mt.Value;
                }
                else
                {
                    merchSales.Add(mt.Key, mt.Value);
                }
                // qty sold times the player set cost
                summary.MoneyFromMerchTotal += (mt.Key.PlayerSetCost) * mt.Value;
            }
        }

        summary.MerchSales = merchSales;
        // Merch revenue uses the player-set price per item, and the venue's share is subtracted
        // from it.
        summary.MerchIncome = summary.MoneyFromMerchTotal - summary.MoneyFromMerchVenueCut;
        summary.TicketIncome = summary.MoneyFromTickets - summary.TicketVenueCut;
        // The payouts summed above come on top of the ticket and merch income.
        summary.TotalEarned += summary.TicketIncome + summary.MerchIncome;
        // Turns the summed performance into an average over the played gigs.
        summary.Performance = summary.Performance / gigResults.Count;

        return summary;
    }

    public float AveragePerformance()
    {
        float sum = 0;
        foreach (var result in this.gigResults)
        {
            sum += result.performance;
        }

        return sum / this.gigResults.Count;
    }

    public Venue NextVenue { get { return venues[nextVenueIndex]; } }

    public Venue LastVenueOrNull
    {
        get
        {
            // Read while the gig at nextVenueIndex is shown, so the venue before it; none for the first.
            if (nextVenueIndex < 1)
                return null;
            return venues[nextVenueIndex - 1];
        }
    }

    #endregion
    #region Gig methods

    public bool TryPayForTour()
    {
        // Both debits go to the bank in a single call, and that call's result is returned.
        return Player.Instance.bank.TryAdjustBalance(new BalanceChange[] { new BalanceChange(-VenueCosts, BalanceChange.ChangeCause.VenueBooking), new BalanceChange(-TravelCosts, BalanceChange.ChangeCause.Travel) });
    }

    public void StartTour()
    {
        TourProfileData.ActiveTour = this;
        // Saving right after setting the active tour lets a reloaded profile resume it through
        // TourProfileData.
        ProfileManager.Save();

        // A single-venue tour skips the gig panel and goes straight to the rhythm game.
        if (Length > 1)
        {
            UIManager.Instance.playGigPanel.Show(this);
        }
        else
        {
            PlayRhythmGameForNextGig();
        }
    }

    public void PlayRhythmGameForNextGig()
    {
        // Plays the next song from the shuffled list, and ResolveGig receives its summary.
        UIManager.Instance.rhythmGameView.Show(ScriptableSingleton<AvailableSongs>.Instance.ShuffledSongs.Next(),
              this.ResolveGig
        );
    }

    public void ForceEndTour()
    {
        // Clears and saves the active tour without showing any summary.
        TourProfileData.ActiveTour = null;
        ProfileManager.Save();
    }

    void ResolveGig(RhythmGameSummary rhythmGameSummary)
    {
        // Order matters here: the result is computed, applied to player state, stored, then shown,
        // and AdvanceTour runs only when the results panel closes. Storing the result before
        // advancing keeps gigResults aligned with nextVenueIndex.
        GigResult result = GetGigResult(rhythmGameSummary);
        ApplyGigResult(result);
        gigResults.Add(result);
        DisplayGigResults(AdvanceTour, result);
    }

    void DisplayGigResults(Action onExitResultsPanel, GigResult result)
    {
        UIManager.Instance.gigResultPanel.OnExit = onExitResultsPanel;
        UIManager.Instance.gigResultPanel.Show(result);
    }

    void DisplayTourSummary()
    {
        // Clearing OnExit removes the AdvanceTour handler that was set for the gig results.
        UIManager.Instance.gigResultPanel.Show(GetSummary());
        UIManager.Instance.gigResultPanel.OnExit = null;
    }

    void AdvanceTour()
    {
        nextVenueIndex++;
        // The calendar moves on, and AfterAdvanceTime runs when that step completes.
        Calendar.AdvanceTime(AfterAdvanceTime);
    }

    void AfterAdvanceTime()
    {
        // A tour ended meanwhile, as the game end screen ends it, opens no further gig.
        if (TourProfileData.ActiveTour != this)
            return;

        if (!Finished)
        {
            UIManager.Instance.playGigPanel.Show(this);
        }
        else
        {
            // With every venue played, the tour stops being active and is saved, and only
            // multi-venue tours show a summary.
            TourProfileData.ActiveTour = null;
            ProfileManager.Save();

            if (Length > 1)
            {
                DisplayTourSummary();
            }
        }
    }

    GigResult GetGigResult(RhythmGameSummary rhythmGameSummary)
    {
        GigResult result = new GigResult();

        result.venue = venues[nextVenueIndex];
        result.attendance = GetAttendance(result.venue);
        result.ticketSales = result.venue.GetTicketSales(result.attendance);
        // The venue takes its gate amount for each attendee.
        result.venueCutFromTickets = result.attendance * result.venue.venueGate;
        result.payout = result.venue.payout;

        result.performance = rhythmGameSummary.PerformanceRating;

        result.merchSales = GetMerchSales(result.venue, result.attendance, result.performance);
        result.newFans = GetNewFans(result.attendance, result.performance, result.venue);
        result.venueCutofMerchSales = GetMerchCutForVenue(result.venue, result.merchSales);

        result.venueCapacity = result.venue.capacity;

        return result;
    }

    float GetMerchCutForVenue(Venue venue, Dictionary<MerchType, int> soldMerch)
    {
        float venueCut = 0;

        foreach (var entry in soldMerch)
        {
            venueCut += entry.Key.CalcRake(venue.merchCut) * entry.Value;
        }

        return venueCut;
    }

    int GetAttendance(Venue venue)
    {
        float townMax = venue.town.MaxAttendance;
        // For example, a town maximum of 1000 with a ticket-curve value of 0.3 gives 300 buyers,
        // and a capacity of 250 caps attendance at 250.
        float amountSoldAtCurrentPrice = townMax * FanSettings.WhoCanAffordTickets(venue.TicketPrice);

        int chosenAttendance = Mathf.FloorToInt(Mathf.Min(venue.capacity, amountSoldAtCurrentPrice));

        return chosenAttendance;
    }

	/// <summary>
	/// Walks every combination of available merch, largest first. Buyers of a combination are the
	/// attendees who can afford its total effective cost, minus everyone already counted, and each
	/// item in it gains that many sales. Example: 100 attendees, A costs 10, B costs 20. If the
	/// curve gives 0.2 at 30, {A, B} sells 20. At 0.5 for 10, {A} sells 50 − 20 = 30. At 0.3 for
	/// 20, {B} sells max(30 − 50, 0) = 0. So A sells 50 and B sells 20.
	/// </summary>
	Dictionary<MerchType, int> GetMerchSales(Venue venue, int attendance, float performance)
    {
        var allMerch = Player.Instance.merch.AvailableMerch.ToArray();
        // Shuffling decides which combination of the same size is counted first, and so which one
        // loses buyers to alreadyCounted.
        allMerch.Shuffle();
        Dictionary<MerchType, int> merchSales = new Dictionary<MerchType, int>(allMerch.Length);

        // Assume that nobody is purchasing merch
        foreach (var merch in allMerch)
        {
            merchSales[merch] = 0;
        }

        // Calculate possible merch permutations from all batches
        int alreadyCounted = 0;

        // Loop from maximum batch size to smallest
        for (int batchSize = allMerch.Length; batchSize >= 1; batchSize--)
        {
            // Find each distinct batch
            foreach (IEnumerable<MerchType> batch in allMerch.Combinations(batchSize))
            {
                // Get total cost of batch
                float totalCost = 0;

                foreach (MerchType merch in batch)
                    totalCost += merch.CustomerEffectiveCost;

                // Calculate how much of this batch gets bought
                int batchSold = Mathf.Max(Mathf.FloorToInt(attendance * FanSettings.WhoCanAffordMerch(totalCost) - alreadyCounted), 0);

                // Assume bull market
                foreach (MerchType merch in batch)
                    merchSales[merch] += batchSold;

                // Track sold merch
                alreadyCounted += batchSold;
            }
        }

        // Adjust down to what is in stock
        foreach (MerchType merch in allMerch)
            merchSales[merch] = Mathf.Min(merchSales[merch], merch.heldQuantity);

        return merchSales;
    }

    void ApplyGigResult(GigResult result)
    {
        // Mark location as visited
        result.venue.town.Visited = true;

        // transaction with venue
        Player.Instance.bank.TryAdjustBalance(result.ticketSales, BalanceChange.ChangeCause.TicketSales);
        // Ticket sales and the venue payout are credited as two separate balance changes.
        Player.Instance.bank.TryAdjustBalance(result.payout, BalanceChange.ChangeCause.VenuePayout);

        // Sell some merch
        foreach (var merchEntry in result.merchSales)
        {
            // Each item's sold quantity is passed along with the venue's merch cut.
            merchEntry.Key.TrySell(merchEntry.Value, true, result.venue.merchCut);
        }

        // Update town fanbase
        result.venue.town.Fans += result.newFans;

        // Only venue types flagged for it add this gig's attendance to the town's pending fatigue.
        if (result.venue.type.applyFanFatigue)
            result.venue.town.PendingFatigue += result.attendance;

        // The rating also goes into the player's PerformanceHistory, which backs the star counts.
        Player.Instance.performanceHistory.AddPerformanceRating(result.performance);
    }

    /// <summary>
    /// New fans scale with attendance, performance, the venue type's conversion rate, and the hype
    /// share hype / (hype + fans). With hype 300 and fans 100 the share is 0.75, so 200 attendees
    /// at performance 0.8 and rate 0.5 give (int)(200 × 0.8 × 0.5 × 0.75) = 60.
    /// </summary>
    int GetNewFans(int attendance, float performance, Venue venue)
    {

        // Hype 
        int hype = venue.town.GetHype();

        // Fans 
        int fans = venue.town.Fans;

        // fandom
        float fandom = (float)hype / (float)(hype + fans);

        // FINALLY, FANS
        int fansGained = (int)(attendance * performance * venue.type.fanConversionRate * fandom);

        // A negative result is logged with its inputs and clamped to zero.
        if (fansGained < 0)
        {
            Debug.LogError("Negative new fans count\n" + attendance + "\n" + performance + "\n" + venue.type.fanConversionRate + "\n" + fandom);
            fansGained = 0;
        }
        return fansGained;
    }
    
    private bool TourContainsTown(Town town)
    {
        foreach(var venue in venues)
        {
            // Towns are matched by UniqueName rather than by reference.
            if (venue.town.UniqueName == town.UniqueName)
                return true;
        }
        return false;
    }

    public bool TourSpansProvence(Map.ProvinceNames name)
    {
        // True only when every town of the province appears on the tour; a province with no towns
        // gives true.
        var provinceTowns = Player.Instance.map.GetProvince(name);
        foreach(var town in provinceTowns)
        {
            if (!TourContainsTown(town))
                return false;
        }
        return true;
    }
    #endregion

}
