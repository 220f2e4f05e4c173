/*
 * Checks the game's achievement rules through AchievementHandler. Each test starts a fresh scene,
 * changes the player's map, bank, merch, studio, tours, campaigns, gear or loans, and asserts
 * which save keys CheckNewAchievements reports after each change. Reports come once: a key
 * returned by one call is not returned by the next, so every step sees only what that step
 * unlocked. The first test also walks the AchievementPanel through a queue of unlocks and
 * round-trips them through the save file, and the last shows how a save lacking some keys is read.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AchievementTests
{
    AchievementHandler handler;
    Map map;
    Bank bank;

    /// <summary>
    /// xUnit makes a new instance of the class for each test, so TestScene.Start runs before every
    /// test, and the handler, map and bank are read from Player.Instance after it.
    /// </summary>
    public AchievementTests()
    {
        TestScene.Start();
        handler = Player.Instance.achievementHandler;
        map = Player.Instance.map;
        bank = Player.Instance.bank;
    }

    /// <summary>
    /// Turns the newly reported achievements into their save keys in the handler's order, which the
    /// assertions compare exactly. The call itself counts as the report, so a second call in a row
    /// gives an empty array.
    /// </summary>
    string[] NewUnlocks()
    {
        return handler.CheckNewAchievements().Select(a => a.SaveKey).ToArray();
    }

    [Fact]
    public void UnlocksAreSavedAndShownOneAtATimeWithImageAndConsultant()
    {
        AchievementPanel panel = AchievementPanel.Instance;
        Sprite[] sprites = LogBookScene.Sprites;
        // With these sprites in the panel, the assertions below expect index 2 for f100, 3 for
        // m500 and 1 for cp1, and sprites[6] as the female consultant's large image.
        panel.achievementImages = sprites.ToList();
        TestScene.Avatars.LargeFemaleImage = sprites[6];
        Player.Instance.consultant.type = Consultant.ConsultantType.Female;

        CanvasStack.Push(TestScene.MainScreen, true);
        // One visited town, 100 fans in it and $500 of ticket sales meet the cp1, f100 and m500
        // thresholds in a single check.
        map.GameMap[0].Visited = true;
        map.GameMap[0].Fans = 100;
        bank.TryAdjustBalance(500f, BalanceChange.ChangeCause.TicketSales);
        // What the gig results panel does on exit.
        List<Achievement> unlocked = handler.CheckNewAchievements();
        Assert.Equal(new[] { "cp1", "m500", "f100" }, unlocked.Select(a => a.SaveKey));
        int exits = 0;
        // The panel shows the list from its last entry back: f100, then m500, then cp1. The
        // callback counts its runs and must run only after the last unlock.
        AchievementPanel.Instance.DisplayAchievements(unlocked, () => exits++);
        EngineLoop.Step();

        int depth = TestScene.Stack().Count;
        Assert.Equal(panel.canvas, TestScene.Top);
        Assert.Equal("Gain 100 fans – Fandemonium I", panel.messageLabel.text);
        Assert.Equal(sprites[2], panel.AchievementImage.sprite);
        Assert.Equal(sprites[6], panel.consultantImage.sprite);
        Assert.False(panel.facebookButton.interactable);
        Assert.False(panel.twitterButton.interactable);
        // Confirm and Escape each move on to the next unlock.
        TestScene.Click(panel.buttonConfirm);
        Assert.Equal("Make your first $500 – Cash In The Bank", panel.messageLabel.text);
        Assert.Equal(sprites[3], panel.AchievementImage.sprite);
        // The stack depth is unchanged, so each further unlock reuses the panel's canvas rather
        // than pushing it again.
        Assert.Equal(depth, TestScene.Stack().Count);
        TestScene.Press(KeyCode.Escape);
        Assert.Equal("Played a new city – Beginner City Slicker", panel.messageLabel.text);
        Assert.Equal(sprites[1], panel.AchievementImage.sprite);
        Assert.Equal(0, exits);
        // Confirming the last unlock hides the panel, runs the callback exactly once and leaves
        // the main screen on top.
        TestScene.Click(panel.buttonConfirm);
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(1, exits);
        Assert.Equal(TestScene.MainScreen, TestScene.Top);
        Assert.Empty(NewUnlocks());

        // The unlocks are in the save and come back on Continue.
        string save = Path.Combine(TestScene.DataPath, "save.json");
        // The save is read before the reset and written back afterwards, so Load restores these
        // unlocks after ResetProfileData has cleared them.
        string saved = File.ReadAllText(save);
        ProfileManager.ResetProfileData();
        Assert.False(handler.isKeyUnlocked("cp1"));
        File.WriteAllText(save, saved);
        Assert.True(ProfileManager.Load());
        // The keys are sorted so the comparison does not depend on the order in which
        // UnlockedValues yields them.
        Assert.Equal(new[] { "cp1", "f100", "m500" }, handler.UnlockedValues.Where(x => x.Value).Select(x => x.Key).OrderBy(k => k));
    }

    [Fact]
    public void CountsUnlockAtTheirThresholds()
    {
        // Four visited towns reach cp1 but not cp5. The fifth gives cp5 alone, since cp1 was
        // already reported.
        for (int i = 0; i < 4; i++)
        {
            map.GameMap[i].Visited = true;
        }
        Assert.Equal(new[] { "cp1" }, NewUnlocks());
        map.GameMap[4].Visited = true;
        Assert.Equal(new[] { "cp5" }, NewUnlocks());

        // A balance of 499 and fans of 60 + 39 = 99 across two towns stay one short of m500 and
        // f100. Adding $1 and one fan reaches 500 and 100, so fans count summed over the towns.
        bank.TryAdjustBalance(499f, BalanceChange.ChangeCause.TicketSales);
        map.GameMap[0].Fans = 60;
        map.GameMap[9].Fans = 39;
        Assert.Empty(NewUnlocks());
        bank.TryAdjustBalance(1f, BalanceChange.ChangeCause.TicketSales);
        map.GameMap[9].Fans = 40;
        Assert.Equal(new[] { "m500", "f100" }, NewUnlocks());

        Merch merch = Player.Instance.merch;
        // cd at 9 unlocks nothing, shirt at 10 gives ss10, and poster at 25 passes both sp10 and
        // sp25 in one check.
        merch.getMerchTypeForId("cd").totalSales = 9;
        merch.getMerchTypeForId("shirt").totalSales = 10;
        merch.getMerchTypeForId("poster").totalSales = 25;
        Assert.Equal(new[] { "ss10", "sp10", "sp25" }, NewUnlocks());

        // Recording one single with a rating of 0.5 is enough for rs.
        Player.Instance.studio.NewSingleRecorded(new RhythmGameSummary { PerformanceRating = 0.5f });
        Assert.Equal(new[] { "rs" }, NewUnlocks());

        // Five songs of four stars or more: above 0.6 (exactly 0.6 does not count).
        for (int i = 0; i < 5; i++)
        {
            Player.Instance.performanceHistory.AddPerformanceRating(0.6f);
        }
        Assert.Empty(NewUnlocks());
        for (int i = 0; i < 5; i++)
        {
            Player.Instance.performanceHistory.AddPerformanceRating(0.7f);
        }
        Assert.Equal(new[] { "5s4s" }, NewUnlocks());
    }

    [Fact]
    public void ToursCampaignsAndGearUnlockByTheirRules()
    {
        List<VenueType> types = ScriptableSingleton<VenueTypes>.Instance.Types;
        // bandGate and venueGate are set to 0 for the free show that freestadium needs.
        Venue arena = new Venue(types.Single(t => t.Name == "Arena"), map.GameMap[0]) { bandGate = 0, venueGate = 0 };
        Tour tour = new Tour();
        tour.AddVenue(arena);
        TourProfileData.ActiveTour = tour;
        // A free show in an arena; a one-gig run is no tour.
        Assert.Equal(new[] { "freestadium" }, NewUnlocks());

        // The tour visits every town GetProvince returns for PEI plus the first town of Ontario,
        // Quebec and Alberta.
        List<Town> towns = map.GetProvince(Map.ProvinceNames.PEI);
        towns.Add(map.GetProvince(Map.ProvinceNames.Ontario)[0]);
        towns.Add(map.GetProvince(Map.ProvinceNames.Quebec)[0]);
        towns.Add(map.GetProvince(Map.ProvinceNames.Alberta)[0]);
        tour = new Tour();
        towns.ForEach(t => tour.AddVenue(new Venue(types[0], t)));
        TourProfileData.ActiveTour = tour;
        // gigResults is private, so the results are put in through reflection: five results with
        // performances 1, 1, 1, 0 and 0 and no merch sales.
        List<GigResult> results = (List<GigResult>)typeof(Tour).GetField("gigResults", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tour);
        results.AddRange(new[] { 1f, 1f, 1f, 0f, 0f }.Select(p => new GigResult { performance = p, merchSales = new Dictionary<MerchType, int>() }));
        Assert.Empty(NewUnlocks());
        // Nothing unlocks until nextVenueIndex is moved to 4, and then tourpei and firsttour come
        // in the same check.
        tour.nextVenueIndex = 4;
        Assert.Equal(new[] { "tourpei", "firsttour" }, NewUnlocks());
        // With the fourth result raised to 1 the first four performances are all 1, and
        // 5citytour5stars follows.
        results[3].performance = 1f;
        Assert.Equal(new[] { "5citytour5stars" }, NewUnlocks());
        // The active tour is cleared so it plays no part in the checks that follow.
        TourProfileData.ActiveTour = null;

        // Print in every town of the tour list (all of PEI and one town each of three other
        // provinces) gives regionalprint. Radio in every town but the last gives regionalradio,
        // and the last town then adds natradio.
        towns.ForEach(t => t.AdCampaignHasExisted[Promotion.AdType.print] = true);
        Assert.Equal(new[] { "regionalprint" }, NewUnlocks());
        map.GameMap.Take(map.GameMap.Count - 1).ToList().ForEach(t => t.AdCampaignHasExisted[Promotion.AdType.radio] = true);
        Assert.Equal(new[] { "regionalradio" }, NewUnlocks());
        map.GameMap.Last().AdCampaignHasExisted[Promotion.AdType.radio] = true;
        Assert.Equal(new[] { "natradio" }, NewUnlocks());

        // Superstar gear (level 2) counts only by week 25.
        Player.Instance.gear.CurrentGear = ScriptableSingleton<GearTypes>.Instance.Types.Single(g => g.GearLevel == 2);
        Calendar.Instance.Week = 26;
        Assert.Empty(NewUnlocks());
        Calendar.Instance.Week = 25;
        Assert.Equal(new[] { "ssgear25" }, NewUnlocks());
    }

    [Fact]
    public void LoanPracticeAndSingleUnlockOnceAndOlderSavesCountMissingKeysAsLocked()
    {
        // The first loan is repaid at age 5 and gives nothing. The second is checked at age 4
        // before repayment (nothing) and after it (loanpayback5), and a further check gives null
        // because each unlock is handed out once.
        Loan late = bank.AvailableLoans[0];
        bank.TakeLoan(late);
        late.Age = 5;
        bank.RepayLoan(late, late.CurrentValue);
        Assert.Null(handler.CheckLoanAchievement(late));
        Loan early = bank.AvailableLoans[0];
        bank.TakeLoan(early);
        early.Age = 4;
        Assert.Null(handler.CheckLoanAchievement(early));
        bank.RepayLoan(early, early.CurrentValue);
        Assert.Equal("loanpayback5", handler.CheckLoanAchievement(early).SaveKey);
        Assert.Null(handler.CheckLoanAchievement(early));

        // A rating of 0.8 is not enough for 5starsingle and 0.81 is, while 1 after that gives null
        // because it is already unlocked. UnlockPracticeSong likewise unlocks spractice1 only on
        // its first call.
        Assert.Null(handler.CheckFiveStarSingle(0.8f));
        Assert.Equal("5starsingle", handler.CheckFiveStarSingle(0.81f).SaveKey);
        Assert.Null(handler.CheckFiveStarSingle(1f));
        Assert.Equal("spractice1", handler.UnlockPracticeSong().SaveKey);
        Assert.Null(handler.UnlockPracticeSong());
        // The log book's check marks them unlocked without announcing them again.
        Assert.DoesNotContain("spractice1", NewUnlocks());
        // Achievements are listed in the handler's own order, not in the order they were unlocked.
        Assert.Equal(new[] { "loanpayback5", "spractice1", "5starsingle" }, handler.Achievements.Where(a => a.CachedUnlockedValue).Select(a => a.SaveKey));

        // An older save without some keys: those count as locked and can unlock again.
        handler.ReadSaveData(new Dictionary<string, object> { { "cp1", true } });
        map.GameMap[0].Fans = 100;
        Assert.Equal(new[] { "f100" }, NewUnlocks());
        Assert.True(handler.isKeyUnlocked("cp1"));
        Assert.Throws<KeyNotFoundException>(() => handler.isKeyUnlocked("spractice1"));
    }
}
