/*
 * Drives the gear store through its flyout, buy list and details panel, checking its texts, which
 * level shows as owned, the money a purchase moves, and how the owned level limits venue booking.
 * The constructor builds and wires the panels by hand before each test. Open puts the flyout's
 * canvas on the stack. Dispose destroys what was built and steps the engine so the next test
 * starts without it. Entries reads the list back in display order, and Level picks a gear type by
 * index, 0 to 2 running from Garage to Superstar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GearStoreTests : IDisposable
{
    LocationFlyout flyout;
    GearStoreFlyout main;
    GearStoreBuyPanel buy;
    GearStoreDetailsPanel details;
    /// <summary>
    /// Holds the venue search object that one test builds, so Dispose can destroy it; it stays null
    /// in the other tests.
    /// </summary>
    GameObject built;

    /// <summary>The gear store as the main screen holds it, its list entries and confirm button wired as in the scene.</summary>
    public GearStoreTests()
    {
        TestScene.Start();
        flyout = TestScene.Make<LocationFlyout>("Gear Store");
        main = TestScene.Make<GearStoreFlyout>("GearStore", flyout.transform);
        buy = TestScene.Make<GearStoreBuyPanel>("BuyGear", flyout.transform);
        details = TestScene.Make<GearStoreDetailsPanel>("Details", buy.transform);
        // Sets the links the scene would hold: both panels reach the flyout, the flyout opens the
        // main panel first, and the buy and details panels point at each other.
        main.flyoutBase = buy.flyoutBase = flyout;
        flyout.FirstPanel = main;
        main.BuyPanel = buy;
        buy.detailsPanel = details;
        details.buyPanel = buy;
        details.confirmButton.onClick.AddListener(details.OnConfirmButton);
        // The buy panel clones this prefab for its list, so every entry carries the Button and
        // handler added here; Entries and the tests click through that Button.
        GearStoreListEntry entry = TestScene.Prefab<GearStoreListEntry>();
        entry.gameObject.AddComponent<Button>().onClick.AddListener(entry.OnButtonPressed);
        buy.gearListEntryPrefab = entry;
        // The band name appears in the Pro Gear description checked later.
        Player.Instance.BandName = "The Moose";
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(flyout.gameObject);
        if (built != null)
        {
            UnityEngine.Object.Destroy(built);
        }
        // Unity carries out Destroy at the end of a frame, so this step is what actually removes
        // the objects before the next test.
        EngineLoop.Step();
    }

    void Open()
    {
        // The step after the push makes the flyout live before its dialogue and button labels are
        // read.
        CanvasStack.Push(flyout.GetComponent<Canvas>(), false);
        EngineLoop.Step();
    }

    List<GearStoreListEntry> Entries()
    {
        List<GearStoreListEntry> entries = new List<GearStoreListEntry>();
        // Children come back in sibling order, which the tests index as 0 Garage, 1 Pro, 2
        // Superstar.
        foreach (Transform child in buy.gearListParent.transform)
        {
            entries.Add(child.GetComponent<GearStoreListEntry>());
        }
        return entries;
    }

    static GearType Level(int i)
    {
        return ScriptableSingleton<GearTypes>.Instance.Types[i];
    }

    [Fact]
    public void GearStoreListsTheLevelsAndBuysAnUpgrade()
    {
        Open();
        Assert.Equal("Better gear gets you into bigger venues.", flyout.DialogueText.text);
        Assert.Equal("Buy Gear", flyout.Action1Label.text);
        TestScene.Click(flyout.Action1Button);
        List<GearStoreListEntry> entries = Entries();
        Assert.Equal(new[] { "Garage Gear", "Pro Gear", "Superstar Gear" }, entries.Select(e => e.buttonLabel.text));
        Assert.Equal(new[] { true, false, false }, entries.Select(e => e.possessedIndicator.activeSelf));

        // The first entry click raises the budgeting lesson over the store; it must be closed
        // before the details panel can be read.
        TestScene.Click(entries[1].GetComponent<Button>());
        Assert.Equal("BUDGETING", UIManager.Instance.tutorialContextPanel.Title.text);
        TestScene.Click(UIManager.Instance.tutorialContextPanel.ExitButton);
        Assert.Equal("Pro Gear", details.typeName.text);
        Assert.Equal("A proper sound system. Theatres and concert halls will book The Moose.", details.description.text);
        Assert.Equal("gear_pro", details.picture.sprite.name);
        Assert.Contains("3,000", details.cost.text);
        Assert.True(details.confirmButton.gameObject.activeSelf);

        // Cash starts at 1,000, as the next test sees it unchanged, so 1,000 + 4,000 − 3,000
        // leaves the 2,000 asserted after the purchase.
        Player.Instance.bank.TryAdjustBalance(4000, BalanceChange.ChangeCause.LoanTaken);
        TestScene.Click(details.confirmButton);
        Assert.Equal(2000, Player.Instance.bank.Cash);
        Assert.Same(Level(1), Player.Instance.gear.CurrentGear);
        // Ownership moves to Pro alone, and the details switch to the owned state, with no cost
        // and no confirm button.
        Assert.Equal(new[] { false, true, false }, Entries().Select(e => e.possessedIndicator.activeSelf));
        Assert.True(details.alreadyOwned.gameObject.activeSelf);
        Assert.False(details.cost.gameObject.activeSelf);
        Assert.False(details.confirmButton.gameObject.activeSelf);
    }

    [Fact]
    public void WithoutTheMoneyNothingIsBoughtAndOwnedOrLowerLevelsShowAsOwned()
    {
        TutorialManager.AddToSeenList(new TeachableMoment("Teachable_GetALoan"));
        Player.Instance.gear.CurrentGear = Level(1);
        Open();
        TestScene.Click(flyout.Action1Button);
        // The details stay hidden until an entry is chosen.
        Assert.False(details.gameObject.activeSelf);
        TestScene.Click(Entries()[2].GetComponent<Button>());
        TestScene.Click(UIManager.Instance.tutorialContextPanel.ExitButton);
        TestScene.Click(details.confirmButton);
        // With 1,000 in cash the $15,000 Superstar level is refused: the balance and the gear are
        // untouched, and confirm stays available for another try.
        Assert.Equal("You need $15,000.00 for that. The bank may lend it to you.", InformationPanel.Instance.messageLabel.text);
        Assert.Equal(1000, Player.Instance.bank.Cash);
        Assert.Same(Level(1), Player.Instance.gear.CurrentGear);
        Assert.True(details.confirmButton.gameObject.activeSelf);
        TestScene.Click(InformationPanel.Instance.okButton);

        // The lesson shows once; the owned and a lower level offer nothing to buy.
        foreach (int level in new[] { 1, 0 })
        {
            TestScene.Click(Entries()[level].GetComponent<Button>());
            Assert.Equal(flyout.GetComponent<Canvas>(), TestScene.Top);
            Assert.Equal(Level(level).Name, details.typeName.text);
            Assert.True(details.alreadyOwned.gameObject.activeSelf);
            Assert.False(details.confirmButton.gameObject.activeSelf);
        }

        // Back to the store and out; coming back gives the return line, the list rebuilt once and no details.
        TestScene.Click(buy.backButton);
        Assert.Equal("Buy Gear", flyout.Action1Label.text);
        TestScene.Click(flyout.BackButton);
        Assert.NotEqual(flyout.GetComponent<Canvas>(), TestScene.Top);
        Open();
        // A second visit shows the return line instead of the first greeting.
        Assert.Equal("Back for an upgrade?", flyout.DialogueText.text);
        TestScene.Click(flyout.Action1Button);
        Assert.Equal(3, Entries().Count);
        Assert.False(details.gameObject.activeSelf);
    }

    [Fact]
    public void TheGearLevelDecidesWhichVenuesCanBeBooked()
    {
        VenueSearchFlyout search = TestScene.Make<VenueSearchFlyout>("VenueSearch");
        built = search.gameObject;
        built.AddComponent<Canvas>();
        built.AddComponent<GraphicRaycaster>();
        search.FlatPayoutOnly = search.GatePayoutOnly = new GameObject[0];
        Town town = TestScene.Town("Toronto");
        town.Fans = 20000;

        foreach (int gear in new[] { 0, 1, 2 })
        {
            Player.Instance.gear.CurrentGear = Level(gear);
            search.ShowVenuesInTown(town, null);
            EngineLoop.Step();
            List<string> shown = new List<string>();
            // Five presses of Next visit each venue once, recording its title and either "book",
            // when the accept button shows, or the gear message.
            for (int i = 0; i < 5; i++)
            {
                shown.Add(search.TitleText.text + ":" + (search.AcceptButton.gameObject.activeSelf ? "book" : search.NotEnoughGearText.text));
                TestScene.Click(search.NextButton);
            }
            // Closes the search before the loop runs it again at the next gear level.
            search.Exit();
            string pro = "You need Pro Gear to play this venue.", star = "You need Superstar Gear to play this venue.";
            // Each level opens one more tier: Garage books Bar and Club, Pro adds Theatre and
            // Concert Hall, and Superstar adds Arena.
            string[] expected = gear == 0 ? new[] { "book", "book", pro, pro, star }
                : gear == 1 ? new[] { "book", "book", "book", "book", star } : new[] { "book", "book", "book", "book", "book" };
            Assert.Equal(new[] { "Bar", "Club", "Theatre", "Concert Hall", "Arena" }.Zip(expected, (v, e) => v + ":" + e), shown);
        }
    }
}
