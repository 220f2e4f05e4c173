/*
 * Plain data holders for results. One summarizes a rhythm-game run's hit counts, score and rating.
 * The other totals a tour's fans, earnings, and ticket and merch income, with a ToString that
 * lists the numeric totals one per line.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class RhythmGameSummary {
    public int Hits;
    public int Score;
    public int LongestStreak;
    public float Accuracy;
    public int Perfects;
    public int Goods;
    public int Bads;
    public int Misses;
    public SongObject SongPlayed;
    public float PerformanceRating;
}

public class TourSummary {
    public float Performance;
    public int TotalFans;
    public float TotalEarned;

    public float TicketIncome;
    public float TicketVenueCut;
    public int TicketsSold;
    public int PossibleTicketsSold;
    public float MoneyFromTickets;

    public float MerchIncome;
    public float MoneyFromMerchTotal;
    public float MoneyFromMerchVenueCut;

    /// <summary>
    /// Starts empty so callers can add counts without a null check. ToString does not print it.
    /// </summary>
    public Dictionary<MerchType, int> MerchSales = new Dictionary<MerchType, int>();

    public override string ToString() {
        // Any exception while formatting is logged and replaced by a fixed fallback string instead
        // of being passed to the caller.
        try {
            StringBuilder build = new StringBuilder();
            build.AppendLine(string.Format("Performance {0}", Performance));
            build.AppendLine(string.Format("TotalFans {0}", TotalFans));
            build.AppendLine(string.Format("TotalEarned {0}", TotalEarned));
            build.AppendLine(string.Format("TicketIncome {0}", TicketIncome));
            build.AppendLine(string.Format("TicketVenueCut {0}", TicketVenueCut));
            build.AppendLine(string.Format("TicketsSold {0}", TicketsSold));
            build.AppendLine(string.Format("PossibleTicketsSold {0}", PossibleTicketsSold));
            build.AppendLine(string.Format("MoneyFromTickets {0}", MoneyFromTickets));
            build.AppendLine(string.Format("MerchIncome {0}", MerchIncome));
            build.AppendLine(string.Format("MoneyFromMerchTotal {0}", MoneyFromMerchTotal));
            build.AppendLine(string.Format("MoneyFromMerchVenueCut {0}", MoneyFromMerchVenueCut));
            return build.ToString();
        } catch (System.Exception e) {
            Debug.LogError(e);
        }
        return "Something went wrong";
    }
}
