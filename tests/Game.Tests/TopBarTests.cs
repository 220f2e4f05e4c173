/*
 * Checks the top-bar widgets against a fresh game: the cash and fans labels that glide to new
 * values under a change badge, the date label, the home-town info and the log-book button. xUnit
 * builds a new instance per test, so the constructor starts a fresh game for each, and Dispose
 * destroys every part made through Part, then steps one frame so the destruction takes effect. The
 * labels are given a 2 s badge and a 1 s glide, and Frames runs the engine in 0.25 s frames, so
 * one glide spans four frames and a badge eight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TopBarTests : IDisposable
{
    /// <summary>
    /// Roots of all parts built by the current test, destroyed in Dispose.
    /// </summary>
    List<GameObject> built = new List<GameObject>();
    /// <summary>
    /// Badge colours for rises (green) and falls (red) that the tests compare against.
    /// </summary>
    Color up = new Color(0f, 1f, 0f), down = new Color(1f, 0f, 0f);

    public TopBarTests()
    {
        TestScene.Start();
    }

    public void Dispose()
    {
        built.ForEach(UnityEngine.Object.Destroy);
        EngineLoop.Step();
    }

    /// <summary>
    /// Makes the component on a new object, under parent when one is given, and records it for
    /// Dispose.
    /// </summary>
    T Part<T>(Transform parent = null) where T : Component
    {
        T part = TestScene.Make<T>(null, parent);
        built.Add(part.gameObject);
        return part;
    }

    /// <summary>
    /// Badge shown for 2 s, value glides over 1 s; the fans label below gets the same timing.
    /// </summary>
    CashLabel Cash(Transform parent = null)
    {
        CashLabel cash = Part<CashLabel>(parent);
        cash.displayChangeTime = 2f;
        cash.lerpChangeTime = 1f;
        cash.positiveChangeColor = up;
        cash.negativeChangeColor = down;
        return cash;
    }

    FansLabel Fans(Transform parent = null)
    {
        FansLabel fans = Part<FansLabel>(parent);
        fans.displayChangeTime = 2f;
        fans.lerpChangeTime = 1f;
        fans.positiveChangeColor = up;
        fans.negativeChangeColor = down;
        return fans;
    }

    HomeTownInfo HomeTown(Transform parent = null)
    {
        HomeTownInfo home = Part<HomeTownInfo>(parent);
        home.MainScreenCanvas = TestScene.MainScreen;
        home.VenueSelectCanvas = Part<Canvas>();
        return home;
    }

    /// <summary>
    /// Runs count frames of 0.25 s each.
    /// </summary>
    static void Frames(int count)
    {
        EngineLoop.Run(count, 0.25f);
    }

    [Fact]
    public void TheTopBarShowsMoneyFansDateAndHomeTownAndOpensTheLogBook()
    {
        Town town = Player.Instance.map.GameMap[2];
        Player.Instance.map.SetupAsHomeTown(town);
        Transform bar = TestScene.TopBar.transform;
        CashLabel cash = Cash(bar);
        FansLabel fans = Fans(bar);
        DateLabel date = Part<DateLabel>(bar);
        HomeTownInfo home = HomeTown(bar);
        LogBookButton logButton = Part<LogBookButton>(bar);
        LogDisplay log = Part<LogDisplay>();
        log.SidePanels = new[] { log.GoalsTab, log.TransactionTab, log.GraphsTab, log.ReportsTab };
        log.tabNames = new[] { "Goals", "Transactions", "Graphs", "Reports" };
        log.tabColours = new Color[4];
        logButton.LogBookDisplay = log;
        // Parts are switched on only after their fields are set.
        new Component[] { cash, fans, date, home, logButton }.ToList().ForEach(c => c.On());

        // Continuing from the start menu brings up the main screen and with it the top bar.
        TestScene.Click(TestScene.StartMenu.ContinueGame);
        Assert.Equal(TestScene.MainScreen, TestScene.Top);
        Assert.True(TestScene.TopBar.gameObject.activeInHierarchy);
        Assert.Equal("$1,000.00", cash.moneyText.text);
        Assert.Equal(string.Format("{0:#,0}", town.Fans), fans.fansText.text);
        Assert.Equal("Week 1, Month 1", date.label.text);
        Assert.Equal(town.Name, home.TownName.text);
        Assert.Equal("Local Fans: " + town.Fans, home.TownFans.text);

        // The log-book button toggles the log: the first click puts it on top and hides the
        // home-town info, the second takes it off and shows the info again.
        TestScene.Click(logButton.GetComponent<Button>());
        Assert.Equal(log.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("Goals", log.TitleText.text);
        Assert.False(home.gameObject.activeSelf);
        TestScene.Click(logButton.GetComponent<Button>());
        Assert.Equal(TestScene.MainScreen, TestScene.Top);
        Assert.True(home.gameObject.activeSelf);
    }

    [Fact]
    public void TheCashLabelMovesToANewBalanceWithAChangeBadgeThatHides()
    {
        Bank bank = Player.Instance.bank;
        CashLabel cash = Cash().On();
        Assert.Equal("$1,000.00", cash.moneyText.text);
        Assert.Equal(0f, cash.changeText.color.a);

        // Trace of 1000 to 1500: the first frame shows no movement, then each frame moves a
        // quarter of the 500, so $1,125 after frame 2 and $1,500 after frame 5.
        bank.TryAdjustBalance(500f, BalanceChange.ChangeCause.TicketSales);
        Frames(1);
        Assert.Equal("$1,000.00", cash.moneyText.text);
        Frames(1);
        Assert.Equal("$1,125.00", cash.moneyText.text);
        Assert.Equal("+$500", cash.changeText.text);
        Assert.Equal(up, cash.changeText.color);
        Assert.Equal(1f, cash.changeBackground.color.a);
        Frames(3);
        Assert.Equal("$1,500.00", cash.moneyText.text);
        // The badge stays fully shown through frame 8 (2 s) and is gone at frame 9.
        Frames(3);
        Assert.Equal("$1,500.00", cash.moneyText.text);
        Assert.Equal(1f, cash.changeText.color.a);
        Frames(1);
        Assert.Equal(0f, cash.changeText.color.a);
        Assert.Equal(0f, cash.changeBackground.color.a);

        // Changes in one frame show as one; a fall shows in the negative colour, a debt with a minus.
        bank.TryAdjustBalance(-1500f, BalanceChange.ChangeCause.MerchPurchase);
        bank.ForceAdjustBalance(new BalanceChange(-300f, BalanceChange.ChangeCause.LoanPayment));
        // Both changes land in one frame: 1500 − 1500 − 300 = −300, shown as one −1800 badge;
        // after two frames a quarter of the fall shows, 1500 − 450 = 1050.
        Frames(2);
        Assert.Equal("$1,050.00", cash.moneyText.text);
        Assert.Equal("-$1,800", cash.changeText.text);
        Assert.Equal(down, cash.changeText.color);
        Frames(4);
        // Four more frames finish the glide at the debt, written with a leading minus.
        Assert.Equal("-$300.00", cash.moneyText.text);
    }

    [Fact]
    public void TheFansLabelCountsToTheNewTotal()
    {
        Town town = Player.Instance.map.GameMap.OrderByDescending(t => t.Population).First();
        FansLabel fans = Fans().On();
        int before = Player.Instance.map.GetFans();
        Assert.Equal(string.Format("{0:#,0}", before), fans.fansText.text);
        town.Fans += 2000;
        // After three frames the count is half way, one idle frame then two quarters of 2000,
        // while the badge shows the whole change at once.
        Frames(3);
        Assert.Equal(string.Format("{0:#,0}", before + 1000), fans.fansText.text);
        Assert.Equal("+2,000", fans.changeText.text);
        Assert.Equal(1f, fans.changeText.color.a);
        Frames(2);
        Assert.Equal(string.Format("{0:#,0}", before + 2000), fans.fansText.text);
        town.Fans -= 500;
        Frames(2);
        Assert.Equal("-500", fans.changeText.text);
        Assert.Equal(down, fans.changeText.color);
        // Ten frames after the fall the count has settled at +1500 and the badge is hidden.
        Frames(8);
        Assert.Equal(string.Format("{0:#,0}", before + 1500), fans.fansText.text);
        Assert.Equal(0f, fans.changeText.color.a);
    }

    [Fact]
    public void TheDateLabelFollowsTheWeeks()
    {
        Player.Instance.map.SetupAsHomeTown(Player.Instance.map.GameMap[0]);
        DateLabel date = Part<DateLabel>().On();
        Assert.Equal("Week 1, Month 1", date.label.text);
        // Each PassWeek moves the label at once; months roll over every four weeks, so Week 2 plus
        // four weeks reads Week 2, Month 2.
        BankFlyout.PassWeek();
        Assert.Equal("Week 2, Month 1", date.label.text);
        for (int i = 0; i < 4; i++)
        {
            BankFlyout.PassWeek();
        }
        Assert.Equal("Week 2, Month 2", date.label.text);
        // Resetting the profile takes the label back to the first week.
        ProfileManager.ResetProfileData();
        Assert.Equal("Week 1, Month 1", date.label.text);
        // A destroyed label follows the weeks no more.
        UnityEngine.Object.Destroy(date.gameObject);
        EngineLoop.Step();
        BankFlyout.PassWeek();
        Assert.Equal("Week 1, Month 1", date.label.text);
    }

    [Fact]
    public void TheHomeTownLabelShowsOnTheMainScreenAndVenueSearchOnly()
    {
        Town town = Player.Instance.map.GameMap[1];
        Player.Instance.map.SetupAsHomeTown(town);
        HomeTownInfo home = HomeTown().On();
        CanvasStack.Push(TestScene.MainScreen);
        EngineLoop.Step();
        Assert.Equal("Local Fans: " + town.Fans, home.TownFans.text);
        // The local fan count follows the town's fans with no frame step in between.
        town.Fans += 25;
        Assert.Equal("Local Fans: " + town.Fans, home.TownFans.text);

        // The info stays shown over the venue search, hides while a notice is on top, comes back
        // once the notice is closed, and hides when both canvases are popped off.
        CanvasStack.Push(home.VenueSelectCanvas, true);
        Assert.True(home.gameObject.activeSelf);
        InformationPanel.Instance.Notice("note", null);
        Assert.False(home.gameObject.activeSelf);
        TestScene.Click(InformationPanel.Instance.okButton);
        Assert.True(home.gameObject.activeSelf);
        CanvasStack.Pop();
        CanvasStack.Pop();
        Assert.False(home.gameObject.activeSelf);
    }
}
