/*
 * Records the outcome of one gig and converts it to and from a positional JSON array without the
 * venue. Slot 0 is written as null and skipped on read, so the caller must restore the venue.
 * Every other field has a fixed slot that both methods share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GigResult {
    public Venue venue;
    public int venueCapacity;
    public float performance;
    public float venueCutFromTickets;
    public int attendance;
    public float ticketSales;
    public float payout;
    public bool cancelled;
    public int newFans;
    public float venueCutofMerchSales;
    public Dictionary<MerchType, int> merchSales;

    public static GigResult FromJsonNoVenue(object jsonObject) {
        var result = new GigResult();
        var jsonDataArray = jsonObject as IList<object>;
        result.venue = null;
        result.performance = MiniJSON.Json.Single(jsonDataArray[1]);
        result.attendance = MiniJSON.Json.Int32(jsonDataArray[2]);
        result.ticketSales = MiniJSON.Json.Single(jsonDataArray[3]);
        result.payout = MiniJSON.Json.Single(jsonDataArray[4]);
        result.cancelled = (bool) jsonDataArray[5];
        result.newFans = MiniJSON.Json.Int32(jsonDataArray[6]);
        // Merch sales are stored as an object keyed by MerchType id strings, and FromId maps each
        // key back to its type.
        result.merchSales = (jsonDataArray[7] as Dictionary<string, object>).ToDictionary(x => MerchType.FromId(x.Key),
            y => MiniJSON.Json.Int32(y.Value));
        result.venueCutofMerchSales = MiniJSON.Json.Single(jsonDataArray[8]);
        result.venueCapacity = MiniJSON.Json.Int32(jsonDataArray[9]);
        result.venueCutFromTickets = MiniJSON.Json.Single(jsonDataArray[10]);
        return result;
    }

    public object ToJsonNoVenue() {
        // This order must match the indices read in FromJsonNoVenue, so a new field has to take
        // the same slot in both methods.
        return new object[]
        {
            null, performance, attendance, ticketSales, payout, cancelled, newFans,
            merchSales.ToDictionary(x => x.Key.id, y => y.Value), venueCutofMerchSales, venueCapacity, venueCutFromTickets
        };
    }
}
