/*
 * Exercises tour planning: picking towns on the map, browsing and booking venues, haggling over
 * the price, ordering the planned list, costing the tour and confirming it. The scene class builds
 * the planning screen, venue search, negotiation flyout, gig prompt and game view once, keeps them
 * in static fields and reuses them in every test, while Open starts a fresh game each time and
 * pushes the main screen and then the planning screen. The helpers click the same buttons a player
 * would: PickTown opens a town's venue search, Book takes its first venue at the asking price, and
 * Offer moves the slider and makes an offer. Money reads dollar figures back from labels so costs
 * can be compared with the bank.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The tour planning screen with its map, venue search flyout, negotiation flyout and gig prompt, built once.</summary>
static class TourScene
{
    /// <summary>
    /// Set by the first Build and kept for the rest of the run, so the same objects serve every
    /// test.
    /// </summary>
    public static TourPlanningScreen Screen;
    public static VenueSearchFlyout Venues;
    public static LocationFlyout Flyout;
    public static NegotiationPanel Negotiation;
    public static PlayGigPanel GigPrompt;
    public static RhythmGameView Game;

    /// <summary>
    /// Adds the component to a new canvas so the panel can be pushed on the canvas stack.
    /// </summary>
    static T OnCanvas<T>(string name) where T : Component
    {
        return TestScene.NewCanvas(name).gameObject.AddComponent<T>();
    }

    /// <summary>
    /// A meter switched on with one empty array shared by all three of its image lists.
    /// </summary>
    static ImageMeter Meter(Transform parent)
    {
        ImageMeter meter = TestScene.Make<ImageMeter>("Meter", parent);
        meter.slotImages = meter.variableImages = meter.baseImages = new Image[0];
        return meter.On();
    }

    /// <summary>
    /// Wraps a new child of parent in a one-element array, the form the venue search's payout
    /// groups take.
    /// </summary>
    static GameObject[] Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return new[] { go };
    }

    /// <summary>
    /// Returns early once Screen is set, so later calls reuse the objects from the first build.
    /// </summary>
    static void Build()
    {
        if (Screen != null)
        {
            return;
        }
        // Town button prefab with its own hype meter, which the map uses for its town buttons.
        TownButton townButton = TestScene.Prefab<TownButton>();
        townButton.hypeMeter = Meter(townButton.transform);
        MapPanel map = TestScene.Prefab<MapPanel>("Map");
        map.townButtonPrefab = townButton;
        map.UseInternalBackToMapButton = true;
        map.provinceZoom = TestScene.Make<ProvinceZoom>("Province Zoom", map.transform).On();
        map.provinceZoom.provincePanel.SetActive(false);
        map.provinceZoom.tutorial = TestScene.Make<ProvinceZoomTutorial>("Tutorial", map.provinceZoom.provincePanel.transform).On();
        // The only province button, named Ontario; tests click it as provinces[0].
        ProvinceIdentifier ontario = TestScene.Make<ProvinceIdentifier>("Ontario", map.transform);
        ontario.gameObject.AddComponent<Image>();
        ontario.gameObject.AddComponent<Button>();
        ontario.name = global::Map.ProvinceNames.Ontario;
        ontario.scale = 4;
        map.provinces = new[] { ontario.On() };

        // The negotiation panel sits in the venue flyout and is given that flyout through both of
        // its flyout fields.
        Flyout = TestScene.Make<LocationFlyout>("Venue Flyout");
        Negotiation = TestScene.Make<NegotiationPanel>("Negotiation", Flyout.transform);
        Negotiation.flyoutBaseToUse = Flyout;
        Negotiation.flyoutBase = Flyout;
        // Three try images, one per offer, each showing the waiting, success or fail sprite.
        Negotiation.TryImages = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            Negotiation.TryImages[i] = new GameObject("Try").AddComponent<Image>();
            Negotiation.TryImages[i].transform.SetParent(Negotiation.transform, false);
        }
        // Sprites are borrowed from the first three venue types so the try images carry sprites
        // the tests compare by reference.
        List<VenueType> types = VenueTypes.Instance.Types;
        Negotiation.TryWaitingSprite = types[0].sprites[0];
        Negotiation.TrySuccessSprite = types[1].sprites[0];
        Negotiation.TryFailSprite = types[2].sprites[0];
        Negotiation.On();

        Venues = OnCanvas<VenueSearchFlyout>("VenueSearch");
        Venues.FlatPayoutOnly = Child("Payout", Venues.transform);
        Venues.GatePayoutOnly = Child("Gates", Venues.transform);
        Venues.NotEnoughFansMeter = Meter(Venues.transform);
        Venues.negotiationPanel = Negotiation;
        TestScene.Wire(Venues);

        Screen = OnCanvas<TourPlanningScreen>("TourPlanning");
        Screen.venueSearchFlyout = Venues;
        // The screen gets the map as a prefab; Map below reads the MapPanel found under
        // mapPanelParent.
        Screen.MapPrefab = map.gameObject;
        Screen.resultPanel = TestScene.Make<GigResultPanel>();
        Screen.reorderableList = TestScene.Make<ReorderableList>("Planned Venues", Screen.transform).On();
        // Rows are 40 units high, which the drag test's 60-unit move exceeds by half a row.
        Screen.reorderableList.ItemHeight = 40;
        Screen.reorderableList.ElementPrefab = TestScene.Prefab<ReorderableListElement>("Planned Venue").gameObject;
        Screen.reorderableList.ElementPrefab.AddComponent<Image>();
        Screen.CostPanel = TestScene.Make<TourCostInfoPanel>("Cost", Screen.transform).On();
        TestScene.Wire(Screen);

        GigPrompt = OnCanvas<PlayGigPanel>("Play Gig");
        TestScene.Wire(GigPrompt);
        Game = OnCanvas<RhythmGameView>("Rhythm Game");
        Game.rhythmGame = TestScene.Make<MiniGameTimedEventManager>();
        Game.resultsPanel = TestScene.Make<RhythmGameResultsPanel>();
        TestScene.Wire(Game);
    }

    /// <summary>A fresh game with its home town set, and the planning screen opened from the main screen.</summary>
    public static void Open(string homeTown = "Toronto")
    {
        TestScene.Start();
        Build();
        // The gig prompt and the game are issue 9's; these minimal ones serve only when none is set.
        if (TestScene.UI.playGigPanel == null)
        {
            TestScene.UI.playGigPanel = GigPrompt;
        }
        if (TestScene.UI.rhythmGameView == null)
        {
            TestScene.UI.rhythmGameView = Game;
        }
        // The home town defaults to Toronto; the local-gig and broke-band tests use Toronto as the
        // home town.
        Player.Instance.map.SetupAsHomeTown(TestScene.Town(homeTown));
        // The main screen goes under the planning screen, so Escape or a pop from the planning
        // screen returns to it.
        CanvasStack.Push(TestScene.MainScreen, false);
        CanvasStack.Push(Screen.GetComponent<Canvas>(), true);
        EngineLoop.Step();
    }

    /// <summary>
    /// MapPanel of the first child under the map parent, or null when that parent has no children.
    /// </summary>
    public static MapPanel Map
    {
        get
        {
            foreach (Transform t in Screen.mapPanelParent)
            {
                return t.GetComponent<MapPanel>();
            }
            return null;
        }
    }

    /// <summary>
    /// Searches parent, or the map's town-button parent when none is given, for the button whose
    /// label matches; returns null when none does, so PickTown needs a town that has a button
    /// there.
    /// </summary>
    public static TownButton TownButton(string town, Transform parent = null)
    {
        foreach (Transform t in parent ?? Map.townButtonParent)
        {
            TownButton b = t.GetComponent<TownButton>();
            if (b != null && b.nameLabel.text == town)
            {
                return b;
            }
        }
        return null;
    }

    public static void PickTown(string town)
    {
        TestScene.Click(TownButton(town).button);
    }

    /// <summary>
    /// Closes the tutorial panel only when it is on top, so callers can use it whether or not a
    /// lesson appeared.
    /// </summary>
    public static void CloseTutorial()
    {
        if (TestScene.Top == TestScene.UI.tutorialContextPanel.GetComponent<Canvas>())
        {
            TestScene.Click(TestScene.UI.tutorialContextPanel.ExitButton);
        }
    }

    /// <summary>Picks the town, takes its first venue at the asking price and adds it to the tour.</summary>
    public static void Book(string town)
    {
        PickTown(town);
        TestScene.Click(Venues.AcceptButton);
        CloseTutorial();
        // Action2 is the flyout's Accept, booking at the asking price; Action1 would make an offer
        // instead.
        TestScene.Click(Flyout.Action2Button);
    }

    /// <summary>Shows the town's venues again until the first one pays by the gate (flat-payout ones cost nothing to haggle over).</summary>
    public static void ShowGateVenue(string town)
    {
        // At most 40 draws; if none pays by the gate, the last draw is exited too and the search
        // flyout is left closed.
        for (int i = 0; i < 40; i++)
        {
            PickTown(town);
            if (Venues.GatePayoutOnly[0].activeSelf)
            {
                return;
            }
            Venues.Exit();
        }
    }

    public static void Offer(float share)
    {
        // Tests pass fractions of the asking price: 1 meets it, 0.4 is far below it.
        Negotiation.offerSlider.value = share;
        TestScene.Click(Flyout.Action1Button);
    }

    /// <summary>
    /// The planned row whose venue is in the named town, or null when none is.
    /// </summary>
    public static ReorderableListElement Planned(string town)
    {
        foreach (Transform t in Screen.reorderableList.transform)
        {
            ReorderableListElement e = t.GetComponent<ReorderableListElement>();
            if (e != null && e.VenueData.town.Name == town)
            {
                return e;
            }
        }
        return null;
    }

    public static List<string> PlannedTowns()
    {
        return Screen.reorderableList.ToList().ConvertAll(v => v.town.Name);
    }

    /// <summary>
    /// Parses what follows the first "$" with invariant culture, thousands separators allowed, so
    /// "$1,125.00" gives 1125; text before the "$", a minus sign included, is dropped, so
    /// "-$250.00" gives 250, and without a "$" the whole text is parsed.
    /// </summary>
    public static float Money(Text label)
    {
        return float.Parse(label.text.Substring(label.text.IndexOf('$') + 1), NumberStyles.Number, CultureInfo.InvariantCulture);
    }

    public static Canvas Canvas(Component c)
    {
        return c.GetComponent<Canvas>();
    }
}

public class TourPlanningTests
{
    [Fact]
    public void PlanningATourBooksVenuesInTownsAndStartsItsFirstGig()
    {
        // Both bookings take the first venue of each town at its asking price.
        TourScene.Open();
        TourScene.Book("Ottawa");
        TourScene.Book("Montreal");
        Assert.Equal(TourScene.Canvas(TourScene.Screen), TestScene.Top);
        List<Venue> planned = TourScene.Screen.reorderableList.ToList();
        Assert.Equal(new[] { "Ottawa", "Montreal" }, planned.ConvertAll(v => v.town.Name));
        // Total and transaction count are read before confirming, since confirming clears the
        // list.
        float total = TourScene.Money(TourScene.Screen.CostPanel.TotalCostLabel);
        int transactions = Player.Instance.bank.TransactionHistory.Count;

        TestScene.Click(TourScene.Screen.ConfirmTourButton);

        // Confirming charges the total as two changes: one venue booking for the sum of both venue
        // costs, then one for travel.
        Assert.Equal(1000 - total, Player.Instance.bank.Cash, 0.01f);
        IList<Transaction> history = Player.Instance.bank.TransactionHistory;
        Assert.Equal(transactions + 2, history.Count);
        Assert.Equal(-planned[0].cost - planned[1].cost, history[transactions].Change.Change);
        Assert.Same(BalanceChange.ChangeCause.VenueBooking, history[transactions].Change.Cause);
        Assert.Same(BalanceChange.ChangeCause.Travel, history[transactions + 1].Change.Cause);
        Assert.Equal(0, TourScene.Screen.reorderableList.Count);
        // The tour starts at the first planned venue, and the prompt numbers it as show 1 of 2.
        Assert.Same(planned[0], TourProfileData.ActiveTour.NextVenue);
        PlayGigPanel prompt = UIManager.Instance.playGigPanel;
        Assert.Equal(TourScene.Canvas(prompt), TestScene.Top);
        Assert.Equal("Show 1 of 2", prompt.nextGigNumber.text);
        Assert.Equal("Ottawa, Ontario", prompt.nextGigLocation.text);
    }

    [Fact]
    public void PickedTownsShowTheirVenuesOneByOneWithTheirFiguresAndWhatTheBandLacks()
    {
        TourScene.Open("Ottawa");
        MapPanel map = TourScene.Map;
        VenueSearchFlyout v = TourScene.Venues;
        // Clicking the province zooms in: its panel, the back button and its three town buttons
        // show, and its tutorial is what TutorialManager.Peek returns.
        TestScene.Click(map.provinces[0].GetComponent<Button>());
        Assert.True(map.provinceZoom.provincePanel.activeSelf);
        Assert.True(map.backButton.gameObject.activeSelf);
        Assert.Equal(3, map.provinceZoom.TownButtons.Count);
        Assert.Same(map.provinceZoom.tutorial, TutorialManager.Peek());
        TestScene.Click(TourScene.TownButton("Toronto", map.provinceZoom.townButtonParent).button);

        // The town's venues show one at a time starting from the bar; Prev is hidden on the first
        // and Next on the last.
        Assert.Equal(TourScene.Canvas(v), TestScene.Top);
        Assert.Equal("Bar", v.TitleText.text);
        Assert.False(v.PrevButton.gameObject.activeSelf);
        Assert.True(v.AcceptButton.gameObject.activeSelf);
        TestScene.Click(v.NextButton);
        Assert.Equal("Club", v.TypeText.text);
        Assert.True(v.PrevButton.gameObject.activeSelf);
        // Accept shows only for venues the band can play; the club lacks hype and the theatre
        // needs better gear, each with its own reason shown.
        Assert.False(v.AcceptButton.gameObject.activeSelf);
        Assert.False(v.NotEnoughGearText.gameObject.activeSelf);
        Assert.StartsWith("This venue wants more hype in town: ", v.NotEnoughFansText.text);
        Assert.True(v.NotEnoughFansText.gameObject.activeSelf);
        TestScene.Click(v.NextButton);
        Assert.Equal("Theatre", v.TitleText.text);
        Assert.False(v.AcceptButton.gameObject.activeSelf);
        Assert.False(v.NotEnoughFansText.gameObject.activeSelf);
        Assert.Equal("You need Pro Gear to play this venue.", v.NotEnoughGearText.text);
        Assert.True(v.NotEnoughGearText.gameObject.activeSelf);
        TestScene.Click(v.NextButton);
        TestScene.Click(v.NextButton);

        // The arena, last of five, always takes gates: no venue gate, band gate halfway up its range.
        Assert.Equal("Arena", v.TitleText.text);
        Assert.False(v.NextButton.gameObject.activeSelf);
        // Capacity and cost are checked within ranges, not exact values.
        Assert.InRange(float.Parse(v.CapacityText.text, NumberStyles.Number, CultureInfo.InvariantCulture), 8000, 18000);
        Assert.InRange(TourScene.Money(v.CostText), 15000, 40000);
        Assert.EndsWith("%", v.MerchCutText.text);
        Assert.Equal(new[] { "$0.00", "$30.00", "$0.00", "$30.00" }, new[] { v.VenueTicketText.text, v.BandTicketText.text, v.PayoutText.text, v.TicketPriceText.text });
        Assert.True(v.GatePayoutOnly[0].activeSelf);
        Assert.False(v.FlatPayoutOnly[0].activeSelf);
        // Moving the band gate slider to 45 updates both the band's ticket share and the ticket
        // price.
        v.bandGateSlider.value = 45;
        Assert.Equal("$45.00", v.BandTicketText.text);
        Assert.Equal("$45.00", v.TicketPriceText.text);
        TestScene.Click(v.PrevButton);
        Assert.Equal("Concert Hall", v.TitleText.text);
        Assert.True(v.NextButton.gameObject.activeSelf);

        v.Exit();
        TestScene.Click(map.backButton);
        Assert.False(map.provinceZoom.provincePanel.activeSelf);
        Assert.False(map.backButton.gameObject.activeSelf);
        // Dawson City offers only a bar, so neither arrow shows.
        TourScene.PickTown("Dawson City");
        Assert.Equal("Bar", v.TitleText.text);
        Assert.False(v.PrevButton.gameObject.activeSelf || v.NextButton.gameObject.activeSelf);
        v.Exit();
        TestScene.Click(map.provinces[0].GetComponent<Button>());
        // Escape steps back one level at a time: first the province zoom closes, then the planning
        // screen itself.
        TestScene.Press(KeyCode.Escape);
        Assert.False(map.provinceZoom.provincePanel.activeSelf);
        Assert.Equal(TourScene.Canvas(TourScene.Screen), TestScene.Top);
        TestScene.Press(KeyCode.Escape);
        Assert.Equal(TestScene.MainScreen, TestScene.Top);
    }

    [Fact]
    public void NegotiationRefusesCountersOrAcceptsOffersAndTheDealSetsTheBookedCost()
    {
        TourScene.Open();
        NegotiationPanel n = TourScene.Negotiation;
        LocationFlyout f = TourScene.Flyout;
        TestScene.Town("Stephenville").Fans = 1000;
        TourScene.ShowGateVenue("Stephenville");
        float cost = TourScene.Money(TourScene.Venues.CostText);
        TestScene.Click(TourScene.Venues.AcceptButton);
        Assert.Equal(TourScene.Canvas(f), TestScene.Top);
        Assert.Equal("Hello, what can I do for you?", f.DialogueText.text);
        Assert.Equal(string.Format("Their Offer: ${0:#,0}", cost), n.AskingText.text);
        Assert.Equal(new[] { "Make Offer", "Accept" }, new[] { f.Action1Label.text, f.Action2Label.text });

        // Far too low: refused, the asking price stays.
        TourScene.Offer(0.4f);
        Assert.Same(n.TryFailSprite, n.TryImages[0].sprite);
        Assert.Same(n.TryWaitingSprite, n.TryImages[1].sprite);
        Assert.Equal(string.Format("Their Offer: ${0:#,0}", cost), n.AskingText.text);
        Assert.True(n.LastOfferLine.gameObject.activeSelf);
        // In between: countered, the asking price falls and the try counts as a success.
        TourScene.Offer(0.68f);
        Assert.Same(n.TrySuccessSprite, n.TryImages[1].sprite);
        string asking = n.AskingText.text.Substring("Their Offer: ".Length);
        // The counter falls between the offer and at least 50 cents under the old price: on 10000
        // asked, between 6800 and 9999.50.
        Assert.InRange(TourScene.Money(n.AskingText), 0.68f * cost, cost - 0.5f);
        Assert.Contains(asking, f.DialogueText.text);
        // At their price: accepted, no more offers.
        TourScene.Offer(1);
        Assert.Equal("It's a deal.", f.DialogueText.text);
        Assert.Equal("Gone", f.Action1Label.text);
        Assert.False(n.offerSlider.gameObject.activeSelf);
        TestScene.Click(f.Action2Button);
        Assert.Equal(TourScene.Canvas(TourScene.Screen), TestScene.Top);
        // Booked at the agreed price in whole dollars.
        float booked = TourScene.Screen.reorderableList.ToList()[0].cost;
        // The booked cost is whole dollars and at most a dollar under the agreed asking figure,
        // which is shown without cents; the cost panel shows the same venue cost.
        Assert.Equal(Mathf.Floor(booked), booked);
        Assert.InRange(booked, TourScene.Money(n.AskingText) - 1, TourScene.Money(n.AskingText));
        Assert.Equal(booked, TourScene.Money(TourScene.Screen.CostPanel.VenueCostLabel));

        // Three refusals: the final offer stands, and stays so when the venue is asked again.
        TourScene.ShowGateVenue("Stephenville");
        cost = TourScene.Money(TourScene.Venues.CostText);
        TestScene.Click(TourScene.Venues.AcceptButton);
        TourScene.Offer(0.4f);
        TourScene.Offer(0.4f);
        TourScene.Offer(0.4f);
        // After three refusals the final offer is the original asking price, e.g. 12,345 reads "My
        // final offer is $12,345." followed by the second line.
        string final = string.Format("My final offer is ${0:#,0}.\nTake it or leave it.", cost);
        Assert.Equal(final, f.DialogueText.text);
        Assert.Equal("Gone", f.Action1Label.text);
        Assert.False(n.OfferTitle.gameObject.activeSelf);
        TestScene.Click(f.BackButton);
        Assert.Equal(TourScene.Canvas(TourScene.Venues), TestScene.Top);
        TestScene.Click(TourScene.Venues.AcceptButton);
        Assert.Equal(final, f.DialogueText.text);
        Assert.Equal("Gone", f.Action1Label.text);
        TestScene.Click(f.BackButton);
        TourScene.Venues.Exit();

        // Nobody knows the band in Iqaluit: the empty-show warning, once.
        Canvas tutorial = TourScene.Canvas(TestScene.UI.tutorialContextPanel);
        TourScene.PickTown("Iqaluit");
        TestScene.Click(TourScene.Venues.AcceptButton);
        Assert.Equal(tutorial, TestScene.Top);
        Assert.Equal("AN EMPTY SHOW", TestScene.UI.tutorialContextPanel.Title.text);
        TourScene.CloseTutorial();
        TestScene.Click(f.BackButton);
        // With the warning closed, the next accept goes straight to the negotiation flyout.
        TestScene.Click(TourScene.Venues.AcceptButton);
        Assert.Equal(TourScene.Canvas(f), TestScene.Top);
        TestScene.Click(f.BackButton);
        TourScene.Venues.Exit();
        // A worn-out crowd in a theatre: the small-audience warning, once.
        Player.Instance.gear.CurrentGear = ScriptableSingleton<GearTypes>.Instance.Types[1];
        TestScene.Town("Thunder Bay").Fans = 1000;
        TestScene.Town("Thunder Bay").FanFatigue = 5000;
        TourScene.PickTown("Thunder Bay");
        TestScene.Click(TourScene.Venues.NextButton);
        TestScene.Click(TourScene.Venues.NextButton);
        TestScene.Click(TourScene.Venues.AcceptButton);
        Assert.Equal("TOO BIG A ROOM", TestScene.UI.tutorialContextPanel.Title.text);
        TourScene.CloseTutorial();
        TestScene.Click(f.BackButton);
        TestScene.Click(TourScene.Venues.AcceptButton);
        Assert.Equal(TourScene.Canvas(f), TestScene.Top);
    }

    [Fact]
    public void ThePlannedListIsReorderedTrimmedAndCappedAndTheCostPanelFollows()
    {
        TourScene.Open();
        TourCostInfoPanel costs = TourScene.Screen.CostPanel;
        // Three towns booked; the venue cost label is the sum of their costs, and the total adds
        // travel within two cents.
        TourScene.Book("Ottawa");
        TourScene.Book("Montreal");
        TourScene.Book("Quebec City");
        float venues = 0;
        TourScene.Screen.reorderableList.ToList().ForEach(x => venues += x.cost);
        Assert.Equal(venues, TourScene.Money(costs.VenueCostLabel));
        Assert.Equal(TourScene.Money(costs.TotalCostLabel), venues + TourScene.Money(costs.TravelCostLabel), 0.02f);
        // No territory on this route, so both grant labels stay disabled.
        Assert.False(costs.TravelGrantLabel.enabled || costs.TravelGrantTitle.enabled);
        float travel = TourScene.Money(costs.TravelCostLabel);

        // Dragged below the next one, the first venue swaps with it.
        ReorderableListElement ottawa = TourScene.Planned("Ottawa");
        // Press, a 60-unit drag downward (negative y) and release: more than one 40-unit row, so
        // Ottawa trades places with Montreal and the longer route raises travel.
        ottawa.OnPointerDown(new PointerEventData());
        ottawa.OnDrag(new PointerEventData { delta = new Vector2(0, -60) });
        ottawa.OnPointerUp(new PointerEventData());
        Assert.Equal(new[] { "Montreal", "Ottawa", "Quebec City" }, TourScene.PlannedTowns());
        Assert.True(TourScene.Money(costs.TravelCostLabel) > travel);
        // The row's exit button takes that venue out of the plan.
        TestScene.Click(ottawa.ExitButton);
        Assert.Equal(new[] { "Montreal", "Quebec City" }, TourScene.PlannedTowns());
        Assert.Equal(2, TourScene.Screen.reorderableList.Count);

        // A territory on the route brings the northern travel grant, taken off the total.
        TourScene.Book("Whitehorse");
        Assert.True(costs.TravelGrantLabel.enabled && costs.TravelGrantTitle.enabled);
        Assert.StartsWith("-$", costs.TravelGrantLabel.text);
        // Total = venues + travel − grant within two cents; Money reads the grant without its
        // minus, so it is subtracted here.
        Assert.Equal(TourScene.Money(costs.TotalCostLabel),
            TourScene.Money(costs.VenueCostLabel) + TourScene.Money(costs.TravelCostLabel) - TourScene.Money(costs.TravelGrantLabel), 0.02f);

        // Two planned plus Whitehorse is three; five more make eight, the cap.
        foreach (string town in new[] { "Calgary", "Edmonton", "Regina", "Winnipeg", "Halifax" })
        {
            TourScene.Book(town);
        }
        Assert.Equal(8, TourScene.Screen.reorderableList.Count);
        // At the cap, picking a ninth town shows the notice instead of the venue search, and
        // nothing is added.
        TourScene.PickTown("Moncton");
        Assert.Equal(TourScene.Canvas(TestScene.UI.infoPanel), TestScene.Top);
        Assert.Equal("You have reached the max length for tours!", TestScene.UI.infoPanel.messageLabel.text);
        Assert.Equal(8, TourScene.Screen.reorderableList.Count);
    }

    [Fact]
    public void TheInformationPanelsConfirmStartsThePlannedTour()
    {
        TourScene.Open();
        TourScene.Book("Ottawa");
        // A TourInformationPanel made here confirms through the planning screen it is given, with
        // the same result as the screen's own confirm button.
        TourInformationPanel info = TestScene.Make<TourInformationPanel>();
        info.tourPlanner = TourScene.Screen;
        info.OnConfirmTourButton();
        Assert.Equal("Ottawa", TourProfileData.ActiveTour.NextVenue.town.Name);
        Assert.Equal(0, TourScene.Screen.reorderableList.Count);
        Object.Destroy(info.gameObject);
    }

    [Fact]
    public void ConfirmingAnEmptyOrUnaffordableTourStartsNothing()
    {
        TourScene.Open();
        TutorialContextPanel tutorial = TestScene.UI.tutorialContextPanel;
        TestScene.Click(TourScene.Screen.ConfirmTourButton);
        Assert.Equal(TourScene.Canvas(tutorial), TestScene.Top);
        Assert.Equal("NO VENUES YET", tutorial.Title.text);
        TourScene.CloseTutorial();

        // Vancouver and St. John's together cost more than the starting 1000.
        TourScene.Book("Vancouver");
        TourScene.Book("St. John's");
        int transactions = Player.Instance.bank.TransactionHistory.Count;
        TestScene.Click(TourScene.Screen.ConfirmTourButton);
        Assert.Equal("SHORT ON CASH", tutorial.Title.text);
        TourScene.CloseTutorial();
        // The lesson shows once; the next attempt gets the bank's notice quoting the total cost
        // label, while cash, history, active tour and plan stay untouched.
        TestScene.Click(TourScene.Screen.ConfirmTourButton);
        Assert.Equal(TourScene.Canvas(TestScene.UI.infoPanel), TestScene.Top);
        Assert.Equal(string.Format("You need {0} for that. The bank may lend it to you.", TourScene.Screen.CostPanel.TotalCostLabel.text), TestScene.UI.infoPanel.messageLabel.text);
        Assert.Equal(1000, Player.Instance.bank.Cash);
        Assert.Equal(transactions, Player.Instance.bank.TransactionHistory.Count);
        Assert.Null(TourProfileData.ActiveTour);
        Assert.Equal(2, TourScene.Screen.reorderableList.Count);
    }

    [Fact]
    public void TheLocalGigInTheHomeTownGoesStraightToTheGame()
    {
        TourScene.Open();
        // A home-town info with a local-gig button wired to PlanLocalTour, showing the home town's
        // venue search as its venue canvas.
        HomeTownInfo info = TestScene.Make<HomeTownInfo>();
        info.MainScreenCanvas = TestScene.MainScreen;
        info.VenueSelectCanvas = TourScene.Canvas(TourScene.Venues);
        Button localGig = TestScene.Make<Button>("Local Gig", info.transform).On();
        localGig.onClick.AddListener(TourScene.Screen.PlanLocalTour);
        info.On();
        // Popping the planning screen leaves the main screen on top, where the info shows Toronto
        // and its 100 local fans.
        CanvasStack.Pop();
        EngineLoop.Step();
        Assert.Equal(new[] { "Toronto", "Local Fans: 100" }, new[] { info.TownName.text, info.TownFans.text });
        Assert.True(info.gameObject.activeSelf);

        // Local gig opens the venue search with the info still shown, as it is over its
        // VenueSelectCanvas.
        TestScene.Click(localGig);
        Assert.Equal(TourScene.Canvas(TourScene.Venues), TestScene.Top);
        Assert.True(info.gameObject.activeSelf);
        float cost = TourScene.Money(TourScene.Venues.CostText);
        TestScene.Click(TourScene.Venues.AcceptButton);
        // Accepting at the asking price books a one-venue tour in Toronto and goes straight to the
        // game with no gig prompt; the cost comes off the 1000.
        TestScene.Click(TourScene.Flyout.Action2Button);

        RhythmGameView game = UIManager.Instance.rhythmGameView;
        Assert.Equal(game.canvas, TestScene.Top);
        Assert.Equal(game.rhythmGame.SongToPlay.Artist + " - " + game.rhythmGame.SongToPlay.Title, game.songLabel.text);
        Assert.Equal("Toronto", TourProfileData.ActiveTour.NextVenue.town.Name);
        Assert.Equal(1, TourProfileData.ActiveTour.Length);
        Assert.Equal(1000 - cost, Player.Instance.bank.Cash);
        // Built for this test only: unhook its static handlers before it goes.
        CanvasStack.Changes -= (CanvasStack.ChangedCanvasHandler)System.Delegate.CreateDelegate(typeof(CanvasStack.ChangedCanvasHandler), info, "OnScreenChange");
        HomeTownInfo.fansChanged -= (System.Action)System.Delegate.CreateDelegate(typeof(System.Action), info, "Refresh");
        Object.Destroy(info.gameObject);
        EngineLoop.Step();
    }

    [Fact]
    public void ABrokeBandWithoutCreditIsOfferedTheBailOutVenues()
    {
        TourScene.Open();
        Bank bank = Player.Instance.bank;
        // Takes loans until credit runs out, then sets cash to exactly 50 by adjusting by 50 −
        // Cash, e.g. 4000 cash gets −3950.
        while (bank.IsCreditAvailable)
        {
            bank.TakeLoan(bank.AvailableLoans[0]);
        }
        bank.TryAdjustBalance(50 - bank.Cash, BalanceChange.ChangeCause.GearPurchase);
        // Broke and without credit, the band is offered only the free street corner, with no other
        // venue to step to.
        TourScene.PickTown("Toronto");
        Assert.Equal("Street Corner", TourScene.Venues.TitleText.text);
        Assert.Equal("$0.00", TourScene.Venues.CostText.text);
        Assert.False(TourScene.Venues.PrevButton.gameObject.activeSelf || TourScene.Venues.NextButton.gameObject.activeSelf);
    }
}
