/*
 * Plays gigs in the test gig scene and checks the result panel, the money the bank receives, fan
 * growth and the week that follows. GigScene opens a home town, builds venues, starts a tour and
 * cheats each gig to a result. The tests then read the panel labels and bank balance and leave
 * with Escape, which leads on to the fan feed, the achievements and the passing of a week. The
 * three-stop test follows a tour to its summary, the attendance test works out the numbers for
 * three single gigs, and the last test checks everything the week change settles.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GigResultTests
{
    /// <summary>
    /// Every test reads the one result panel that GigScene holds.
    /// </summary>
    static GigResultPanel Panel { get { return GigScene.Results; } }

    [Fact]
    public void EachGigOfAThreeStopTourShowsItsResultsAndTheLastLeadsToTheTourSummary()
    {
        GigScene.Open("Toronto");
        // Each venue holds 100. Montreal pays a flat 300 and charges no ticket price, while Ottawa
        // also carries a venue cost of 50.
        Venue[] venues = { GigScene.Venue("Ottawa", 100, 8, 2, cost: 50), GigScene.Venue("Montreal", 100, 0, 10, payout: 300), GigScene.Venue("Quebec City", 100, 8, 2) };
        venues.ToList().ForEach(v => v.town.Fans = 200);
        Tour tour = GigScene.StartTour(venues);
        string[] from = { "Toronto", "Ottawa", "Montreal" };
        List<string> achievements = new List<string>();
        float earned = 0, ticketIncome = 0;
        // Each pass plays one stop: the prompt names the show, the gig is cheated, both result
        // pages are flipped, and Escape leaves, which passes one week.
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(GigScene.Prompt.GetComponent<Canvas>(), TestScene.Top);
            Assert.Equal(string.Format("Show {0} of 3", i + 1), GigScene.Prompt.nextGigNumber.text);
            float cash = Player.Instance.bank.Cash;
            if (i == 1)
            {
                // Escape on the prompt plays too.
                TestScene.Press(KeyCode.Escape);
            }
            GigResult result = GigScene.CheatGig(tour);
            Assert.Same(venues[i], result.venue);
            Assert.True(venues[i].town.Visited);
            Assert.Equal(venues[i].town.Name, Panel.CommunityNameLabel.text);
            // The bank's gain equals ticket sales plus payout, to two decimal places.
            Assert.Equal(cash + result.ticketSales + result.payout, Player.Instance.bank.Cash, 2);
            Assert.Equal(i == 1 ? 300f : 0f, result.payout);
            // Money made is what the bank received, a flat payout included.
            Assert.Equal(string.Format("${0:#,0.00}", Player.Instance.bank.Cash - cash), Panel.TotalMoneyMade.text);
            // Summed over the stops, this is what the summary's money label must show at the end.
            earned += Player.Instance.bank.Cash - cash;
            ticketIncome += result.ticketSales;
            // Travel runs from the previous stop, the first from home.
            Assert.Equal(string.Format("${0:#,0}", tour.TravelCostBetweenTowns(TestScene.Town(from[i]), venues[i].town)), Panel.TravelCostLabel.text);
            Assert.True(Panel.RevenuePanel.activeSelf);
            // The results open on the revenue page. Next moves to the expenses page and Prev moves
            // back, and each hides the button that led there.
            Assert.False(Panel.ExpensesPanel.activeSelf || Panel.PrevButton.gameObject.activeSelf);
            TestScene.Click(Panel.NextButton);
            Assert.True(Panel.ExpensesPanel.activeSelf && Panel.PrevButton.gameObject.activeSelf);
            Assert.False(Panel.RevenuePanel.activeSelf || Panel.NextButton.gameObject.activeSelf);
            TestScene.Click(Panel.PrevButton);
            Assert.True(Panel.RevenuePanel.activeSelf && Panel.NextButton.gameObject.activeSelf);

            TestScene.Press(KeyCode.Escape);
            // The achievements are gathered over all three stops and checked only once the tour is
            // over.
            achievements.AddRange(GigScene.ConfirmAchievements());
            // One week passes per stop, so the week reads 1, 2 and 3.
            Assert.Equal(i + 1, Calendar.Instance.Week);
        }
        Assert.Contains("Played a new city – Beginner City Slicker", achievements);
        Assert.Contains("Completed your first tour - Tourist", achievements);

        // After the last stop the same panel returns on top as the tour summary, and the active
        // tour has been cleared.
        Assert.Equal(Panel.canvas, TestScene.Top);
        Assert.Null(TourProfileData.ActiveTour);
        Assert.Equal("Tour Summary", Panel.CommunityNameLabel.text);
        TourSummary summary = tour.GetSummary();
        // 300 is the capacity of the three venues at 100 each.
        Assert.Equal(string.Format("{0} / 300", summary.TicketsSold), Panel.TicketsSoldLabel.text);
        Assert.Equal(summary.TotalFans.ToString(), Panel.TotalFans.text);
        Assert.Equal(ticketIncome, summary.TicketIncome, 2);
        // Unlike the per-gig label, the summary total has no dollar sign.
        Assert.Equal(string.Format("{0:#,0.00}", earned), Panel.TotalMoneyMade.text);
        // Escape from the summary opens the fan feed, and closing the feed returns to the main
        // screen.
        TestScene.Press(KeyCode.Escape);
        Assert.Equal(GigScene.Feed.canvas, TestScene.Top);
        TestScene.Click(GigScene.Feed.CloseButton);
        Assert.Equal(TestScene.MainScreen, TestScene.Top);
    }

    /// <summary>Home in Halifax (100 fans) and 1,000 fans in Ottawa: its hype is 1,000 x 0.2 + 1,000 x 0.05
    /// (Ontario's fans) + 1,100 x 0.01 (all fans) = 261, so at most 1,261 come.</summary>
    static Town Ottawa()
    {
        // Halifax becomes home with its 100 fans, and Ottawa's count is then set to 1,000.
        GigScene.Open("Halifax");
        Town ottawa = TestScene.Town("Ottawa");
        ottawa.Fans = 1000;
        return ottawa;
    }

    static GigResult Gig(Venue venue)
    {
        // Each call starts a new one-venue tour and cheats its gig to a result.
        return GigScene.CheatGig(GigScene.StartTour(venue));
    }

    [Fact]
    public void AttendanceTicketsMerchAndNewFansFollowTheTownAndTheVenue()
    {
        // Capacity-bound: 85% can pay $10, but the bar holds 100. Five shirts in stock, all sold at $16.
        Town ottawa = Ottawa();
        Bank bank = Player.Instance.bank;
        MerchType shirts = Player.Instance.merch.AvailableMerch[0];
        shirts.AddUnits(5);
        float cash = bank.Cash;
        // 1,261 × 85% ≈ 1,071 could pay, more than the bar's 100, so capacity sets the attendance.
        GigResult result = Gig(GigScene.Venue("Ottawa", 100, 8, 2, cost: 50, merchCut: 0.25f));
        Assert.Equal(100, result.attendance);
        Assert.Equal(5, result.merchSales[shirts]);
        // The whole stock of five sells, leaving none held.
        Assert.Equal(0, shirts.heldQuantity);
        // 100 x 0.5 (the bar's conversion) x 261 / 1,261 (the hype's share)
        Assert.Equal(10, result.newFans);
        // The 1,000 fans plus the 10 new ones.
        Assert.Equal(1010, ottawa.Fans);
        Assert.True(ottawa.Visited);
        // The crowd is held as pending fatigue; the week-change test shows it moving into
        // FanFatigue.
        Assert.Equal(100, ottawa.PendingFatigue);
        // $800 from the band's $8 gate, $70 from the shirts after the venue's quarter of the markup.
        Assert.Equal(cash + 870, bank.Cash, 2);
        // The ticket gross of 100 × $10 = $1,000 splits into $200 for the venue ($2 a head) and
        // $800 for the band ($8 a head).
        Assert.Equal(new[] { "100 @ $10.00", "100 / 100", "$1,000.00", "$200.00", "$800.00" },
            new[] { Panel.TicketGrossHead.text, Panel.TicketsSoldLabel.text, Panel.TicketGrossLabel.text, Panel.VenueTicketCutLabel.text, Panel.ManagerTicketCutLabel.text });
        // Shirts bring 5 × $16 = $80. The venue takes $10, a quarter of the $40 markup, which
        // leaves $70, and with the tickets the band's total is $870.
        Assert.Equal(new[] { "5 @ $16.00", "$80.00", "0 @ $7.50", "$10.00", "$70.00", "$80.00", "10", "$870.00" },
            new[] { Panel.ShirtsSoldLabel.text, Panel.ShirtRevenueLabel.text, Panel.CDSSoldLabel.text, Panel.VenueMerchCutLabel.text,
                Panel.ManagerMerchCutLabel.text, Panel.TotalMerchSalesLabel.text, Panel.TotalFans.text, Panel.TotalMoneyMade.text });
        // Travel depends on the distance from Halifax, so the expected expense labels are built
        // from it.
        float travel = TourProfileData.ActiveTour.TravelCostBetweenTowns(TestScene.Town("Halifax"), ottawa);
        // The expenses page: the gross less both cuts, the stock, the venue and travel is the bank's $870 less $90 and travel.
        Assert.Equal(new[] { "$1,080.00", "$40", "$50", string.Format("${0:#,0}", travel), string.Format("${0:#,0}", 300 + travel), string.Format("${0:#,0}", 780 - travel), "$10.00", "$200.00" },
            new[] { Panel.TotalRevenueLabel.text, Panel.MerchCostLabel.text, Panel.VenueCostLabel.text, Panel.TravelCostLabel.text, Panel.TotalCostLabel.text,
                Panel.TotalProfitLabel.text, Panel.VenueMerchCutExpensesLabel.text, Panel.VenueTicketCutExpensesLabel.text });

        // Price-bound, with a campaign's 100 hype: 1,361 x 65% who can pay $20.
        ottawa = Ottawa();
        // The campaign's 100 hype raises the most who can come from 1,261 to 1,361.
        ottawa.SetAdvertising(new AdCampaign { adType = Promotion.AdType.print, HypeBonus = 100 });
        cash = bank.Cash;
        result = Gig(GigScene.Venue("Ottawa", 5000, 15, 5));
        // 1,361 × 65% = 884.65, which lands at 884, far below the 5,000 capacity.
        Assert.Equal(884, result.attendance);
        // This matches the first gig's rule with the larger hype: 884 × 0.5 × 361 / 1,361 ≈ 117.
        Assert.Equal(117, result.newFans);
        // Only tickets earn here: 884 at the band's $15.
        Assert.Equal(cash + 884 * 15, bank.Cash, 2);
        Assert.Equal("884 / 5000", Panel.TicketsSoldLabel.text);

        // Fatigue: 1,261 less 1,250 leaves 11, but the floor lets 20 in; a flat payout instead of tickets.
        ottawa = Ottawa();
        // Fatigue of 1,250 is taken off the 1,261 who would come.
        ottawa.FanFatigue = 1250;
        cash = bank.Cash;
        result = Gig(GigScene.Venue("Ottawa", 100, 0, 0, payout: 300));
        Assert.Equal(20, result.attendance);
        // With no ticket price nothing comes from tickets, and the bank gets only the flat 300.
        Assert.Equal(0, result.ticketSales);
        Assert.Equal(cash + 300, bank.Cash, 2);
        Assert.Equal("20 @ $0.00", Panel.TicketGrossHead.text);
        Assert.Equal("$0.00", Panel.ManagerTicketCutLabel.text);
    }

    [Fact]
    public void LeavingTheResultsShowsFanPostsAndAchievementsThenAWeekPasses()
    {
        GigScene.Open("Toronto");
        Player player = Player.Instance;
        Bank bank = player.bank;
        // Week 3 is set so that the next week change turns a month, as the salary notice below
        // shows.
        player.calendar.Week = 3;
        // The new loan has age 0. Its owed value and minimum payment are kept to check the payment
        // made on OK.
        bank.TakeLoan(bank.AvailableLoans[0]);
        Loan loan = bank.HeldLoans[0];
        float owed = loan.CurrentValue, due = loan.MinPayment;
        Town ottawa = TestScene.Town("Ottawa"), montreal = TestScene.Town("Montreal");
        // Campaigns with one and two weeks left: the week change removes the first and shortens
        // the second.
        ottawa.SetAdvertising(new AdCampaign { Duration = 1 });
        montreal.SetAdvertising(new AdCampaign { Duration = 2 });
        // A well-rated single and a 500% shirt markup set up the new-single and dear-merch fan
        // posts.
        player.studio.NewSingleRecorded(new RhythmGameSummary { PerformanceRating = 0.9f });
        player.merch.AvailableMerch[0].PercentMarkup = 500;
        // The cash log is counted now so that exactly one new entry can be checked after the week
        // change.
        int logged = player.logBook.GetData(LogBook.DataType.cash).Count;
        // With two stops, the prompt for the second show follows the week change.
        Tour tour = GigScene.StartTour(GigScene.Venue("Ottawa", 100, 8, 2), GigScene.Venue("Montreal", 100, 8, 2));
        GigResult result = GigScene.CheatGig(tour);
        // The cash after the gig and before the week change.
        float cash = bank.Cash;

        // Escape leaves the results and opens the fan feed.
        TestScene.Press(KeyCode.Escape);
        // A good show in a new town, dear shirts and a good new single heard where the band never played.
        var reactions = new[] { FakeSocialMediaData.ReactionType.PositiveShow, FakeSocialMediaData.ReactionType.PositiveGeneral,
            FakeSocialMediaData.ReactionType.NegativeMerch, FakeSocialMediaData.ReactionType.PositiveNewCity,
            FakeSocialMediaData.ReactionType.PositiveNewSingle, FakeSocialMediaData.ReactionType.NewSingleNewCity };
        List<Text> posts = new List<Text>();
        foreach (Transform t in GigScene.Feed.PostContainer)
        {
            posts.Add(t.GetComponent<Text>());
        }
        Assert.Equal(reactions.Length, posts.Count);
        // Each post must be one of the quotes for its reaction, in the listed order; which quote
        // is chosen may vary.
        for (int i = 0; i < posts.Count; i++)
        {
            Assert.Contains(posts[i].text, GigScene.Feed.socialMediaData.GetReactionQuotesForType(reactions[i]));
        }
        Assert.Equal(TestScene.UI.achievementPanel.canvas, TestScene.Top);
        // The week has not yet passed while the achievement is showing.
        Assert.Equal(3, Calendar.Instance.Week);
        Assert.Contains("Played a new city – Beginner City Slicker", GigScene.ConfirmAchievements());

        // The week turns a month: the band is paid and the notice holds the week until OK.
        InformationPanel info = InformationPanel.Instance;
        // Once the achievement is confirmed, the month notice is on top and the week is already 4,
        // but the loan payment waits for OK.
        Assert.Equal(info.GetComponent<Canvas>(), TestScene.Top);
        Assert.StartsWith("The band was paid $500 this month. Next month they expect $", info.messageLabel.text);
        Assert.Equal(4, Calendar.Instance.Week);
        Assert.Equal(cash - 500, bank.Cash, 2);
        Assert.Equal(0, loan.Age);
        List<Vector2> log = player.logBook.GetData(LogBook.DataType.cash);
        Assert.Equal(logged + 1, log.Count);
        // The logged value is the balance before the salary, cut down to an int.
        Assert.Equal((int)cash, log.Last().y);
        Assert.Empty(ottawa.AdCampaigns);
        Assert.Equal(1, montreal.AdCampaigns.Single().Duration);
        // The gig's crowd has moved from pending fatigue into FanFatigue.
        Assert.Equal(result.attendance, ottawa.FanFatigue);
        Assert.Equal(0, ottawa.PendingFatigue);

        TestScene.Click(info.okButton);
        Assert.Equal(1, loan.Age);
        // OK takes the minimum payment: both the loan and the cash drop by due, and the studio
        // counts one week since the single.
        Assert.Equal(owed - due, loan.CurrentValue, 2);
        Assert.Equal(cash - 500 - due, bank.Cash, 2);
        Assert.Equal(1, player.studio.TimeSinceLastSingle);
        Assert.Equal(GigScene.Prompt.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("Show 2 of 2", GigScene.Prompt.nextGigNumber.text);
    }
}
