/*
 * Tests the merch store: a location flyout whose main panel leads to a markup panel and a stock
 * panel, each listing one row per merch type. Each row is a header plus a detail panel, and tests
 * drive them by clicks and slider values, then check the player's merch and bank. MerchStoreScene
 * wires the panels to the shared flyout and to each other, while Rows and Adjust find rows and
 * quantity buttons among children. Dispose destroys the flyout and any object a test built, then
 * steps a frame. The last test resolves a gig through Tour's non-public ResolveGig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The merch store as the main screen holds it: a location flyout with its three panels.</summary>
class MerchStoreScene
{
    public LocationFlyout Flyout;
    public MerchStoreFlyout Main;
    public MerchPricePanel Price;
    public MerchStockPanel Stock;

    public MerchStoreScene()
    {
        Flyout = TestScene.Make<LocationFlyout>("Merch Store");
        Main = TestScene.Make<MerchStoreFlyout>("MerchStore", Flyout.transform);
        Price = TestScene.Make<MerchPricePanel>("SetMarkup", Flyout.transform);
        Stock = TestScene.Make<MerchStockPanel>("PurchaseStock", Flyout.transform);
        // All three panels share one flyout base, and the main panel is the first one shown on
        // opening.
        Main.flyoutBase = Price.flyoutBase = Stock.flyoutBase = Flyout;
        Main.SetCostsPanel = Price;
        Main.PurchaseStockPanel = Stock;
        Flyout.FirstPanel = Main;

        MerchTypePanel markupRow = Row<MerchMarkupDetailPanel>();
        ((MerchMarkupDetailPanel)markupRow.detailPanel).slider.maxValue = 500;
        Price.typePanelPrefab = markupRow;

        MerchTypePanel stockRow = Row<MerchPurchaseDetailPanel>();
        // Makes one quantity button per change under the detail panel, where Adjust finds it by
        // QuantityChange; -1 checks the lower bound.
        foreach (int change in new[] { -1, 100, 1000, 10000 })
        {
            var adjust = TestScene.Make<MerchPurchaseQuantityAdjustButton>("Adjust" + change, stockRow.detailPanel.transform);
            adjust.gameObject.AddComponent<Button>();
            adjust.QuantityChange = change;
            adjust.detailPanel = (MerchPurchaseDetailPanel)stockRow.detailPanel;
            adjust.On();
        }
        Stock.typePanelPrefab = stockRow;
    }

    /// <summary>
    /// Both the header and the detail panel hold the row as their parentPanel.
    /// </summary>
    static MerchTypePanel Row<T>() where T : MerchTypeDetailPanel
    {
        MerchTypePanel row = TestScene.Prefab<MerchTypePanel>();
        row.header = TestScene.Make<MerchTypeHeader>("Header", row.transform).On();
        row.header.parentPanel = row;
        row.detailPanel = TestScene.Make<T>("Detail", row.transform);
        row.detailPanel.parentPanel = row;
        return row;
    }

    /// <summary>Opened from the main screen.</summary>
    public void Open()
    {
        // Pushes the flyout's canvas as the main screen would, then steps one frame before tests
        // read its dialogue.
        CanvasStack.Push(Flyout.GetComponent<Canvas>(), false);
        EngineLoop.Step();
    }

    public static List<MerchTypePanel> Rows(FlyoutPanel panel)
    {
        List<MerchTypePanel> rows = new List<MerchTypePanel>();
        // Rows come back in sibling order, which the tests take as the merch order: T-Shirts, CDs,
        // Posters.
        foreach (Transform child in panel.transform)
        {
            if (child.GetComponent<MerchTypePanel>() != null)
            {
                rows.Add(child.GetComponent<MerchTypePanel>());
            }
        }
        return rows;
    }

    public static void Adjust(MerchTypePanel row, int change)
    {
        foreach (Transform child in row.detailPanel.transform)
        {
            var adjust = child.GetComponent<MerchPurchaseQuantityAdjustButton>();
            // Clicks every button whose change matches; the scene builds exactly one per change.
            if (adjust != null && adjust.QuantityChange == change)
            {
                TestScene.Click(adjust.GetComponent<Button>());
            }
        }
    }
}

public class MerchStoreTests : IDisposable
{
    MerchStoreScene store;
    /// <summary>
    /// Holds any object a test makes outside the scene, so Dispose can destroy it too.
    /// </summary>
    GameObject built;

    public void Dispose()
    {
        UnityEngine.Object.Destroy(store.Flyout.gameObject);
        if (built != null)
        {
            UnityEngine.Object.Destroy(built);
        }
        EngineLoop.Step();
    }

    public MerchStoreTests()
    {
        // The test scene is started before the store is built.
        TestScene.Start();
        store = new MerchStoreScene();
    }

    [Fact]
    public void MerchStoreSetsTheMarkupAndBuysStock()
    {
        Merch merch = Player.Instance.merch;
        store.Open();
        Assert.Equal("Fans love to take something home. Buy stock here and set your prices.", store.Flyout.DialogueText.text);
        Assert.Equal("Set Markup", store.Flyout.Action1Label.text);
        Assert.Equal("Purchase Merch", store.Flyout.Action2Label.text);

        // Action 1 opens the markup panel and action 2 the stock panel.
        TestScene.Click(store.Flyout.Action1Button);
        Assert.Equal("How much should fans pay for artist's merch? A high markup sells less.", store.Flyout.DialogueText.text);
        List<MerchTypePanel> rows = MerchStoreScene.Rows(store.Price);
        Assert.Equal(new[] { "T-Shirts", "CDs", "Posters" }, rows.Select(r => r.header.TypeLabel.text));
        TestScene.Click(rows[0].header.button);
        ((MerchMarkupDetailPanel)rows[0].detailPanel).slider.value = 50;
        Assert.Equal("$12.00", rows[0].header.InfoLabel.text);
        // Closing the row keeps the slider's markup: 50% on shirts gives $12.00, a base of $8
        // times 1.5.
        TestScene.Click(rows[0].header.button);
        Assert.Equal(50, merch.AvailableMerch[0].PercentMarkup);
        Assert.Equal(12, merch.AvailableMerch[0].PlayerSetCost, 3);

        TestScene.Click(store.Price.BackButton);
        TestScene.Click(store.Flyout.Action2Button);
        rows = MerchStoreScene.Rows(store.Stock);
        TestScene.Click(rows[0].header.button);
        MerchStoreScene.Adjust(rows[0], 100);
        var detail = (MerchPurchaseDetailPanel)rows[0].detailPanel;
        TestScene.Click(detail.confirmButton);
        Assert.Equal(100, merch.AvailableMerch[0].heldQuantity);
        // The 100 shirts take $784 of the starting $1,000, which is $7.84 each.
        Assert.Equal(216, Player.Instance.bank.Cash, 2);
        Assert.Equal("100", rows[0].header.InfoLabel.text);

        // After a new game the rows show and change its merch, also a markup row left open.
        TestScene.Click(store.Stock.BackButton);
        TestScene.Click(store.Flyout.Action1Button);
        TestScene.Click(MerchStoreScene.Rows(store.Price)[2].header.button);
        ((MerchMarkupDetailPanel)MerchStoreScene.Rows(store.Price)[2].detailPanel).slider.value = 250;
        TestScene.Click(store.Price.BackButton);
        TestScene.Click(store.Flyout.BackButton);
        // The same row objects stay in place across the reset, so the checks below show they read
        // the new game's merch.
        ProfileManager.ResetProfileData();
        store.Open();
        TestScene.Click(store.Flyout.Action2Button);
        Assert.Equal("0", rows[0].header.InfoLabel.text);
        TestScene.Click(rows[0].header.button);
        Assert.True(rows[0].DetailPanelOpen);
        MerchStoreScene.Adjust(rows[0], 100);
        TestScene.Click(detail.confirmButton);
        Assert.Equal(100, merch.AvailableMerch[0].heldQuantity);
        TestScene.Click(store.Stock.BackButton);
        TestScene.Click(store.Flyout.Action1Button);
        // The posters markup left open before the reset isn't carried over, so all three prices
        // are back to their starting values.
        Assert.Equal(new[] { "$16.00", "$7.50", "$4.50" }, MerchStoreScene.Rows(store.Price).Select(r => r.header.InfoLabel.text));
    }

    [Fact]
    public void MarkupRowsOpenOneAtATimeAndTheMarkupIsKeptOnClosing()
    {
        store.Open();
        TestScene.Click(store.Flyout.Action1Button);
        List<MerchTypePanel> rows = MerchStoreScene.Rows(store.Price);
        // Starting prices: shirts $16.00 (twice the $8 base) and CDs $7.50 at 150%.
        Assert.Equal(new[] { "$16.00", "$7.50", "$4.50" }, rows.Select(r => r.header.InfoLabel.text));

        TestScene.Click(rows[1].header.button);
        var cd = (MerchMarkupDetailPanel)rows[1].detailPanel;
        Assert.Equal("150%", cd.markupLabel.text);
        // Opening another row closes the open one, and clicking an open row's header closes it.
        TestScene.Click(rows[2].header.button);
        Assert.Equal(new[] { false, false, true }, rows.Select(r => r.DetailPanelOpen));
        TestScene.Click(rows[2].header.button);
        Assert.DoesNotContain(rows, r => r.DetailPanelOpen);

        // Going back with a row open keeps the slider's markup; reopening closes the rows.
        TestScene.Click(rows[1].header.button);
        cd.slider.value = 200;
        Assert.Equal("200%", cd.markupLabel.text);
        // 200% on CDs gives $9.00, three times the $3 base that 150% → $7.50 implies.
        Assert.Equal("$9.00", rows[1].header.InfoLabel.text);
        TestScene.Click(store.Price.BackButton);
        TestScene.Click(store.Flyout.BackButton);
        Assert.NotEqual(store.Flyout.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal(200, Player.Instance.merch.AvailableMerch[1].PercentMarkup);
        Assert.Equal(9, Player.Instance.merch.AvailableMerch[1].PlayerSetCost, 3);

        store.Open();
        // A returning visit gets different dialogue.
        Assert.Equal("Ready to sell some more merch?", store.Flyout.DialogueText.text);
        TestScene.Click(store.Flyout.Action1Button);
        // Reopening shows every row closed but keeps the markup.
        Assert.DoesNotContain(rows, r => r.DetailPanelOpen);
        Assert.Equal("$9.00", rows[1].header.InfoLabel.text);
    }

    [Fact]
    public void QuantityStaysWithinBoundsAndBuyingWithoutTheMoneyChangesNothing()
    {
        store.Open();
        TestScene.Click(store.Flyout.Action2Button);
        Assert.Equal("Stock up on your artist's merch. Big orders cost less per item.", store.Flyout.DialogueText.text);
        MerchTypePanel shirts = MerchStoreScene.Rows(store.Stock)[0];
        var detail = (MerchPurchaseDetailPanel)shirts.detailPanel;
        TestScene.Click(shirts.header.button);
        Assert.Equal("0", detail.quantityLabel.text);
        MerchStoreScene.Adjust(shirts, -1);
        // -1 from 0 stays at 0 and costs nothing.
        Assert.Equal(0, detail.Quantity);
        Assert.Equal("$0.00", detail.costLabel.text);

        MerchStoreScene.Adjust(shirts, 1000);
        // 1,000 shirts earn a 25% discount: 1000 × $8 × 0.75 = $6,000.00.
        Assert.Equal("25%", detail.discountLabel.text);
        Assert.Equal("$6,000.00", detail.costLabel.text);
        // Ten +10,000 steps would reach 101,000, but the quantity stops at 99,999, where the
        // discount is 30%.
        for (int i = 0; i < 10; i++)
        {
            MerchStoreScene.Adjust(shirts, 10000);
        }
        Assert.Equal("99,999", detail.quantityLabel.text);
        Assert.Equal("30%", detail.discountLabel.text);

        // $1,000 is short of the order: the first time the get-a-loan lesson shows, then the notice.
        TestScene.Click(detail.confirmButton);
        Assert.Equal(UIManager.Instance.tutorialContextPanel.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("SHORT ON CASH", UIManager.Instance.tutorialContextPanel.Title.text);
        TestScene.Click(UIManager.Instance.tutorialContextPanel.ExitButton);
        // Dismissing the lesson clears the order, so it is built again before the second attempt.
        Assert.Equal(0, detail.Quantity);
        MerchStoreScene.Adjust(shirts, 1000);
        TestScene.Click(detail.confirmButton);
        Assert.Equal("You need $6,000.00 for that. The bank may lend it to you.", InformationPanel.Instance.messageLabel.text);
        // A refused order leaves cash, stock and the header count unchanged.
        Assert.Equal(1000, Player.Instance.bank.Cash);
        Assert.Equal(0, Player.Instance.merch.AvailableMerch[0].heldQuantity);
        Assert.Equal("0", shirts.header.InfoLabel.text);

        // The detail panel's back button closes the row.
        TestScene.Click(detail.backButton);
        Assert.False(shirts.DetailPanelOpen);
    }

    [Fact]
    public void StockAndPricesDriveGigSalesAndTheVenueCutsOnlyTheMarkup()
    {
        // Five shirts, no CDs, and a thousand posters at a price nobody pays, at a bar in the home town.
        List<MerchType> merch = Player.Instance.merch.AvailableMerch;
        merch[0].AddUnits(5);
        merch[2].AddUnits(1000);
        merch[2].PercentMarkup = 100000;
        Town town = Player.Instance.map.GameMap[0];
        // Making the town home with 5,000 fans gives the gig buyers; the test expects between one
        // and five shirts sold.
        Player.Instance.map.SetupAsHomeTown(town);
        town.Fans = 5000;
        Tour tour = new Tour();
        Venue venue = new Venue(VenueTypes.Instance.Types[0], town);
        tour.AddVenue(venue);
        TourProfileData.ActiveTour = tour;
        GigResultPanel panel = TestScene.Make<GigResultPanel>();
        built = panel.gameObject;
        GigResultPanel shared = UIManager.Instance.gigResultPanel;
        // The test's own panel replaces the shared gig result panel for the call; finally restores
        // the shared one even if the call throws.
        UIManager.Instance.gigResultPanel = panel;
        float cash = Player.Instance.bank.Cash;
        try
        {
            // What the rhythm game hands back when the gig ends.
            typeof(Tour).GetMethod("ResolveGig", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(tour, new object[] { new RhythmGameSummary { PerformanceRating = 1f } });
        }
        finally
        {
            UIManager.Instance.gigResultPanel = shared;
        }

        GigResult result = tour.LastGigResult;
        int shirts = result.merchSales[merch[0]];
        // Sales can't exceed the five shirts held, and sold units leave stock.
        Assert.InRange(shirts, 1, 5);
        Assert.Equal(5 - shirts, merch[0].heldQuantity);
        Assert.Equal(0, result.merchSales[merch[1]]);
        // CDs had no stock and posters were priced out, so neither sells and all 1,000 posters
        // remain.
        Assert.Equal(0, result.merchSales[merch[2]]);
        Assert.Equal(1000, merch[2].heldQuantity);

        // The cut recorded for the tour summary is the one the bank took: a share of the $8 markup.
        float cut = shirts * 8 * venue.merchCut;
        Assert.Equal(cut, result.venueCutofMerchSales, 3);
        // Cash grows by ticket sales, payout and the full $16 per shirt, less the venue cut. The
        // tour summary's merch income is that same net amount.
        Assert.Equal(cash + result.ticketSales + result.payout + shirts * 16 - cut, Player.Instance.bank.Cash, 2);
        Assert.Equal(shirts * 16 - cut, tour.GetSummary().MerchIncome, 3);
    }
}
