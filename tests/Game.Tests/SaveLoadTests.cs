/*
 * Checks that ProfileManager writes the player's whole state to save.json under the persistent
 * data path and that Continue brings all of it back. It also checks that a load refuses a file
 * that is missing, has another version or is cut short. A pushed save batch holds off saving until
 * the outermost Pop. The tests change state inside a batch so memory differs from the file before
 * they load. The first test borrows a prompt panel if the scene has none and resets the scene in
 * finally, even when an assert fails.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
    static string SaveFile
    {
        get { return Path.Combine(Application.persistentDataPath, "save.json"); }
    }

    static Town Town(string name)
    {
        return TestScene.Town(name);
    }

    [Fact]
    public void EveryPartComesBackOnContinueAndTheTourReopensItsNextGig()
    {
        TestScene.Start();
        Player player = Player.Instance;
        Bank bank = player.bank;
        PlayGigPanel ownPrompt = null;
        // The test makes its own prompt only when the UI has none, and the finally block removes
        // exactly that one again.
        if (TestScene.UI.playGigPanel == null)
        {
            Canvas canvas = TestScene.NewCanvas("PlayGig");
            ownPrompt = canvas.gameObject.AddComponent<PlayGigPanel>();
            TestScene.Wire(ownPrompt);
            TestScene.UI.playGigPanel = ownPrompt;
        }
        PlayGigPanel prompt = TestScene.UI.playGigPanel;
        try
        {
            player.map.SetupAsHomeTown(Town("Toronto"));
            // Cash is added first so there is money on hand before the first offered loan is
            // taken.
            bank.TryAdjustBalance(4000, BalanceChange.ChangeCause.TicketSales);
            bank.TakeLoan(bank.AvailableLoans[0]);
            player.calendar.Week = 3;
            bool ticked = false;
            Calendar.AdvanceTime(() => ticked = true);
            // The info panel's OK is clicked. By then the time-advance callback has run and the
            // week has gone from 3 to 4.
            TestScene.Click(TestScene.UI.infoPanel.okButton);
            Assert.True(ticked);
            Assert.Equal(4, player.calendar.Week);
            Assert.NotEqual(500, bank.BandsPayroll);

            Town halifax = Town("Halifax");
            halifax.Fans = 250;
            halifax.Visited = true;
            halifax.SetAdvertising(new AdCampaign { adType = Promotion.AdType.radio, Duration = 3 });
            halifax.FanFatigue = 30;
            halifax.PendingFatigue = 10;
            player.GlobalHype = 2.5f;
            player.merch.AvailableMerch[0].PercentMarkup = 60;
            player.merch.AvailableMerch[1].AddUnits(40);
            player.gear.CurrentGear = ScriptableSingleton<GearTypes>.Instance.Types[1];
            player.studio.NewSingleRecorded(new RhythmGameSummary { PerformanceRating = 0.9f });
            player.performanceHistory.AddPerformanceRating(0.9f);
            // Unlocking returns a non-null result for an achievement not yet unlocked. Its key is
            // "spractice1", checked after loading.
            Assert.NotNull(player.achievementHandler.UnlockPracticeSong());
            new TeachableMoment("Teachable_GetALoan").Show();
            TestScene.Click(TestScene.UI.tutorialContextPanel.ExitButton);
            player.consultant.type = Consultant.ConsultantType.Female;
            player.BandName = "The Testers";
            Tour tour = new Tour();
            VenueType bar = ScriptableSingleton<VenueTypes>.Instance.Types[0];
            foreach (string town in new[] { "Halifax", "Moncton", "Ottawa" })
            {
                // Generated until it stands at the bar's second location, which its sprite picks.
                Venue venue;
                do { venue = new Venue(bar, Town(town)); } while (venue.LocationSO == bar.locations[0]);
                tour.AddVenue(venue);
            }
            // Set before StartTour, so the prompt opens on the second venue, Moncton, as "Show 2
            // of 3".
            tour.nextVenueIndex = 1;
            tour.StartTour();
            Assert.Equal(prompt.GetComponent<Canvas>(), TestScene.Top);
            ProfileManager.Save();
            // The exact file text is kept, so the final assert can show the batch's closing save
            // rewrote it unchanged.
            string saved = File.ReadAllText(SaveFile);
            float cash = bank.Cash, payroll = bank.BandsPayroll;
            int transactions = bank.TransactionHistory.Count;

            // Everything changes again (unsaved, in a batch), the home town too; back to the menu.
            ProfileManager.PushSaveBatch();
            ProfileManager.ResetProfileData();
            // The achievement is relocked by hand, so only the load can unlock it again.
            player.achievementHandler.UnlockedValues["spractice1"] = false;
            player.map.SetupAsHomeTown(Town("Vancouver"));
            CanvasStack.Clear();
            TestScene.StartMenu.Show();
            TestScene.Click(TestScene.StartMenu.ContinueGame);
            // The Continue click loaded the save inside the batch. This Pop writes the loaded
            // state back out.
            ProfileManager.PopSaveBatch();

            // Continue rebuilds the stack with the next gig's prompt above the main screen.
            Assert.Equal(new[] { prompt.GetComponent<Canvas>(), TestScene.MainScreen }, TestScene.Stack());
            Assert.True(TestScene.TopBar.gameObject.activeSelf);
            Assert.Equal("Show 2 of 3", prompt.nextGigNumber.text);
            Assert.Equal("Moncton, NewBrunswick", prompt.nextGigLocation.text);
            Assert.Equal(3, TourProfileData.ActiveTour.Length);
            Assert.All(TourProfileData.ActiveTour.venues, v => Assert.Same(bar.locations[1], v.LocationSO));
            Assert.Equal(cash, bank.Cash);
            Assert.Equal(payroll, bank.BandsPayroll);
            Assert.Equal(transactions, bank.TransactionHistory.Count);
            // The loan taken before the week tick has aged one week.
            Assert.Equal(1, bank.HeldLoans[0].Age);
            Assert.Equal(4, player.calendar.Week);
            Assert.Same(Town("Toronto"), player.HomeTown);
            halifax = Town("Halifax");
            Assert.Equal(new[] { 250, 30, 10 }, new[] { halifax.Fans, halifax.FanFatigue, halifax.PendingFatigue });
            Assert.True(halifax.Visited);
            Assert.Equal(Promotion.AdType.radio, Assert.Single(halifax.AdCampaigns).adType);
            Assert.Equal(2.5f, player.GlobalHype);
            Assert.Equal(60, player.merch.AvailableMerch[0].PercentMarkup, 3);
            Assert.Equal(40, player.merch.AvailableMerch[1].heldQuantity);
            Assert.Equal(1, player.gear.CurrentGear.GearLevel);
            Assert.True(player.studio.newSongRecorded);
            Assert.Equal(0.9f, player.studio.LastSinglePerformance);
            // A single cash entry in the log book.
            Assert.Single(player.logBook.GetData(LogBook.DataType.cash));
            Assert.True(player.achievementHandler.isKeyUnlocked("spractice1"));
            Assert.True(TutorialManager.HasSeen("Teachable_GetALoan"));
            Assert.Equal(Consultant.ConsultantType.Female, player.consultant.type);
            Assert.Equal("The Testers", player.BandName);
            // The batch's end saved the loaded profile: the very same file, nothing lost on the way.
            Assert.Equal(saved, File.ReadAllText(SaveFile));
        }
        finally
        {
            if (ownPrompt != null)
            {
                TestScene.UI.playGigPanel = null;
                Object.Destroy(ownPrompt.gameObject);
            }
            TestScene.Fresh();
        }
    }

    [Fact]
    public void LoadRefusesAMissingOrOtherVersionSaveAndBatchesWriteOnce()
    {
        TestScene.Start();
        // Straight after TestScene.Start there is no save, so Load returns false.
        Assert.False(ProfileManager.Load());

        ProfileManager.PushSaveBatch();
        ProfileManager.PushSaveBatch();
        Player.Instance.BandName = "Batched";
        // Popping the inner of two batches writes nothing. Only the outer Pop creates the profile.
        ProfileManager.PopSaveBatch();
        Assert.False(ProfileManager.ProfileExists);
        ProfileManager.PopSaveBatch();
        Assert.True(ProfileManager.ProfileExists);

        // The version field is rewritten, so the file now carries a different version.
        File.WriteAllText(SaveFile, File.ReadAllText(SaveFile).Replace("\"version\":1", "\"version\":2"));
        ProfileManager.PushSaveBatch();
        Player.Instance.BandName = "Other";
        // A load refused for its version leaves the in-memory band name as it was.
        Assert.False(ProfileManager.Load());
        ProfileManager.PopSaveBatch();
        Assert.Equal("Other", Player.Instance.BandName);
        // A save cut short is refused too.
        File.WriteAllText(SaveFile, "{\"version\":1,");
        Assert.False(ProfileManager.Load());
    }
}
