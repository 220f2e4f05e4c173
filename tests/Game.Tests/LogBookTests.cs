/*
 * Tests the log book: a four-tab canvas (goals, transactions, graphs, reports) wired to panels and
 * row prefabs and opened through the top bar button. Each test shows what a tab displays after
 * bank changes and passing weeks. LogBookScene is built after TestScene.Start and pushes the main
 * screen first. Open, Rows and PassWeeks drive the screen and read it back. Dispose destroys the
 * display and button and steps the engine once, so the next test starts without them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The log book canvas with its four tabs and row prefabs, and the top bar's log book button.</summary>
class LogBookScene : IDisposable
{
    /// <summary>
    /// Field initialisers run before the constructor body, so Display and Button already exist when
    /// the constructor wires tabs and panels into them.
    /// </summary>
    public LogDisplay Display = TestScene.Make<LogDisplay>("LogBook");
    public LogBookButton Button = TestScene.Make<LogBookButton>();
    public AchievementsPanel Goals;
    public TransactionHistoryPanel Transactions;
    public GraphPanel Graphs;
    public ReportPanel Reports;
    /// <summary>
    /// Tests compare against these entries by index. Entries 0 to 3 are the tab title and underline
    /// colours in tab order. Entries 0 and 1 are the locked and unlocked achievement colours.
    /// Entries 0 to 3 are also the cash, fans, debt and net worth line colours.
    /// </summary>
    public static readonly Color[] Colours = { new Color(1, 0, 0, 1), new Color(0, 1, 0, 1), new Color(0, 0, 1, 1), new Color(1, 1, 0, 1) };

    public static Sprite[] Sprites
    {
        // Flattens every venue type's sprites into a new array on each read. Only entries 0 to 3
        // are used: the report button normal and highlighted images, and the graph toggle on and
        // off images.
        get { return ScriptableSingleton<VenueTypes>.Instance.Types.SelectMany(t => t.sprites).ToArray(); }
    }

    public LogBookScene()
    {
        // The main screen goes on the canvas stack first, so it is what TestScene.Top reports once
        // the log book closes.
        CanvasStack.Push(TestScene.MainScreen, true);
        Display.tabNames = new[] { "Goals", "Transactions", "Graphs", "Reports" };
        Display.tabColours = Colours;
        // Makes one side panel per tab, all children of the display; the first test expects the
        // current tab's panel to become the display's last child.
        Display.SidePanels = Enumerable.Range(0, 4).Select(i => TestScene.Make<Image>("Side" + i, Display.transform).On().gameObject).ToArray();
        Button.LogBookDisplay = Display;
        Button.On();

        // Each panel sits under its tab object, so it is active only while that tab is shown.
        Goals = TestScene.Make<AchievementsPanel>("Goals", Display.GoalsTab.transform).On();
        AchievementDisplayItem item = TestScene.Prefab<AchievementDisplayItem>("AchievementRow");
        // The row prefab gets an Image because the tests read a row's lock state from that image's
        // colour.
        item.gameObject.AddComponent<Image>();
        item.UnlockedColor = Colours[1];
        item.LockedColor = Colours[0];
        Goals.AchievementItemPrefab = item.gameObject;

        Transactions = TestScene.Make<TransactionHistoryPanel>("Transactions", Display.TransactionTab.transform).On();
        // The scroll rect lives on the tab object; the tests expect it reset to the top (1) after
        // opening.
        Transactions.scrollRect = Display.TransactionTab.AddComponent<ScrollRect>();
        Transactions.ExpensePanelPrefab = TestScene.Prefab<ExpensePanel>("TransactionRow").gameObject;
        Transactions.DividerPrefab = TestScene.Prefab<LogBookDivider>("Divider").gameObject;

        Graphs = TestScene.Make<GraphPanel>("Graphs", Display.GraphsTab.transform).On();
        Graphs.GraphRenderer = TestScene.Make<Graph>("Graph", Graphs.transform);
        Graphs.GraphDisplay = TestScene.Make<LogBookGraphDisplay>("Labels", Graphs.transform).On();
        // The label display is handed the same Graph the panel draws into, so its labels follow
        // the lines shown.
        Graphs.GraphDisplay.graph = Graphs.GraphRenderer;
        Graphs.CashColor = Colours[0];
        Graphs.FansColor = Colours[1];
        Graphs.DebtColor = Colours[2];
        Graphs.NetworthColor = Colours[3];
        // Toggles are made only after Graphs is assigned, since Toggle parents them under
        // Graphs.transform.
        Graphs.CashToggle = Toggle("Cash");
        Graphs.FansToggle = Toggle("Fans");
        Graphs.DebtToggle = Toggle("Debt");
        Graphs.NetworthToggle = Toggle("Networth");

        Reports = TestScene.Make<ReportPanel>("Reports", Display.ReportsTab.transform).On();
        Reports.reportDisplayPanel = TestScene.Make<ReportDisplayPanel>("Report", Display.ReportsTab.transform).On();
        // Starts empty; the reports test expects it to stay empty while no payroll period has
        // closed.
        Reports.buttons = new List<GameObject>();
        Reports.NormalImage = Sprites[0];
        Reports.HighlightedImage = Sprites[1];
        ReportsRangeButton range = TestScene.Prefab<ReportsRangeButton>("ReportButton");
        // The prefab gets a Button whose target graphic is its own Image, and clicks go to
        // ButtonTapped. A test click therefore selects that period and moves the highlighted
        // sprite to it.
        range.gameObject.AddComponent<Button>().image = range.gameObject.AddComponent<Image>();
        range.GetComponent<Button>().onClick.AddListener(range.ButtonTapped);
        Reports.ReportButtonPrefab = range.gameObject;
    }

    /// <summary>
    /// Builds one line toggle under the graph panel that shows Sprites[2] when on and Sprites[3]
    /// when off.
    /// </summary>
    GraphLineToggle Toggle(string name)
    {
        GraphLineToggle toggle = TestScene.Make<GraphLineToggle>(name, Graphs.transform).On();
        toggle.OnSprite = Sprites[2];
        toggle.OffSprite = Sprites[3];
        return toggle;
    }

    public void Open(Button tab)
    {
        // Clicks the log book button only while the log book is closed, because clicking it while
        // open closes it.
        if (!Display.gameObject.activeSelf)
        {
            TestScene.Click(Button.GetComponent<Button>());
        }
        TestScene.Click(tab);
    }

    /// <summary>The transaction rows and dividers as shown, top first.</summary>
    public List<string> Rows()
    {
        List<string> rows = new List<string>();
        // Children are visited in sibling order, so the list reads top to bottom; children that
        // are neither rows nor dividers are skipped.
        foreach (Transform child in Transactions.transform)
        {
            ExpensePanel row = child.GetComponent<ExpensePanel>();
            LogBookDivider divider = child.GetComponent<LogBookDivider>();
            if (row != null || divider != null)
            {
                // A row reads as reason and value, e.g. "Travel Costs -$50.00"; a divider reads as
                // its label, e.g. "Week 1, Month 1".
                rows.Add(row != null ? row.Reason.text + " " + row.Value.text : divider.label.text);
            }
        }
        return rows;
    }

    /// <summary>Weeks pass as after gigs, the payroll notice at each month's start answered.</summary>
    public static void PassWeeks(int weeks)
    {
        for (int i = 0; i < weeks; i++)
        {
            Calendar.AdvanceTime(() => { });
            // Loops instead of clicking once, so a further notice shown after the first is
            // dismissed is answered too; the loop stops once another canvas is on top.
            while (TestScene.Top == InformationPanel.Instance.GetComponent<Canvas>())
            {
                TestScene.Click(InformationPanel.Instance.okButton);
            }
        }
    }

    public void Dispose()
    {
        // Destroy takes effect at the end of a frame, so the engine is stepped once to remove both
        // objects before the next test builds its own.
        UnityEngine.Object.Destroy(Display.gameObject);
        UnityEngine.Object.Destroy(Button.gameObject);
        EngineLoop.Step();
    }
}

public class LogBookTests : IDisposable
{
    LogBookScene s;
    Bank bank;

    public LogBookTests()
    {
        // The test scene must be started before the player's bank is read and the log book built.
        TestScene.Start();
        bank = Player.Instance.bank;
        s = new LogBookScene();
    }

    public void Dispose()
    {
        s.Dispose();
    }

    [Fact]
    public void TheLogBookOpensSwitchesTabsAndCloses()
    {
        Button open = s.Button.GetComponent<Button>();
        TestScene.Click(open);
        Assert.Equal(s.Display.canvas, TestScene.Top);
        Button[] tabButtons = { s.Display.GoalsTabButton, s.Display.TransactionTabButton, s.Display.GraphsTabButton, s.Display.ReportsTabButton };
        GameObject[] tabs = { s.Display.GoalsTab, s.Display.TransactionTab, s.Display.GraphsTab, s.Display.ReportsTab };
        // The goals tab is the one shown on first opening, so it is checked without a click. For
        // every tab, the title and underline take its name and colour, only that tab is active,
        // and its side panel ends up last.
        for (int tab = 0; tab < 4; tab++)
        {
            if (tab > 0)
            {
                TestScene.Click(tabButtons[tab]);
            }
            Assert.Equal(s.Display.tabNames[tab], s.Display.TitleText.text);
            Assert.Equal(LogBookScene.Colours[tab], s.Display.TitleText.color);
            Assert.Equal(LogBookScene.Colours[tab], s.Display.Underline.color);
            Assert.Equal(new[] { tab }, Enumerable.Range(0, 4).Where(i => tabs[i].activeSelf));
            Assert.Same(s.Display.SidePanels[tab].transform, s.Display.transform.Cast<Transform>().Last());
        }

        TestScene.Click(s.Display.ExitButton);
        Assert.False(s.Display.gameObject.activeSelf);
        Assert.Equal(TestScene.MainScreen, TestScene.Top);
        // Reopening keeps the last tab shown instead of returning to goals.
        TestScene.Click(open);
        Assert.True(s.Display.ReportsTab.activeSelf);
        // The same button closes the log book when it is already open.
        TestScene.Click(open);
        Assert.False(s.Display.gameObject.activeSelf);

        // Escape closes it only while it is on top.
        TestScene.Click(open);
        // The notice now covers the log book, so Escape leaves the log book open until the notice
        // is dismissed.
        InformationPanel.Instance.Notice("notice", null);
        TestScene.Press(KeyCode.Escape);
        Assert.True(s.Display.gameObject.activeSelf);
        TestScene.Click(InformationPanel.Instance.okButton);
        TestScene.Press(KeyCode.Escape);
        Assert.False(s.Display.gameObject.activeSelf);
        Assert.Equal(TestScene.MainScreen, TestScene.Top);
    }

    [Fact]
    public void GoalsListEveryAchievementAndAreRebuiltOnEachOpening()
    {
        AchievementHandler handler = Player.Instance.achievementHandler;
        s.Open(s.Display.GoalsTabButton);
        // Rows are taken in the panel's item order, which must match the handler's achievement
        // order.
        List<AchievementDisplayItem> rows = s.Goals.items.Select(x => x.GetComponent<AchievementDisplayItem>()).ToList();
        Assert.Equal(handler.Achievements.Select(a => a.DisplayString), rows.Select(r => r.text.text));
        // Nothing is unlocked at the start, so every row shows the locked colour.
        Assert.All(rows, r => Assert.Equal(LogBookScene.Colours[0], r.GetComponent<Image>().color));
        Assert.Equal(1f, s.Goals.scrollRect.verticalNormalizedPosition);

        TestScene.Click(s.Display.ExitButton);
        // A $600 ticket sale is enough for m500 to unlock on the next opening.
        bank.TryAdjustBalance(600f, BalanceChange.ChangeCause.TicketSales);
        s.Open(s.Display.GoalsTabButton);
        // Counting children rather than items shows that the first opening's rows were removed
        // instead of added to.
        Assert.Equal(handler.Achievements.Count, s.Goals.transform.Cast<Transform>().Count(t => t.GetComponent<AchievementDisplayItem>() != null));
        int m500 = handler.Achievements.FindIndex(a => a.SaveKey == "m500");
        Assert.Equal(new[] { m500 }, Enumerable.Range(0, handler.Achievements.Count)
            .Where(i => s.Goals.items[i].GetComponent<Image>().color.Equals(LogBookScene.Colours[1])));
        // The log book's check unlocks and saves without showing the achievement panel.
        Assert.True(handler.UnlockedValues["m500"]);
        Assert.Equal(s.Display.canvas, TestScene.Top);
        Assert.Contains("\"m500\":true", System.IO.File.ReadAllText(System.IO.Path.Combine(TestScene.DataPath, "save.json")));
    }

    [Fact]
    public void TransactionsAreNewestFirstWithWeekDividersAndCondensedMerchSales()
    {
        // Week 0 gets five changes: two travel costs, then two merch sales with a zero ticket sale
        // between them.
        bank.TryAdjustBalance(-50f, BalanceChange.ChangeCause.Travel);
        bank.TryAdjustBalance(-25f, BalanceChange.ChangeCause.Travel);
        bank.TryAdjustBalance(10f, BalanceChange.ChangeCause.MerchSales);
        bank.TryAdjustBalance(0f, BalanceChange.ChangeCause.TicketSales);
        bank.TryAdjustBalance(20f, BalanceChange.ChangeCause.MerchSales);
        LogBookScene.PassWeeks(5);
        bank.TryAdjustBalance(1234.5f, BalanceChange.ChangeCause.TicketSales);
        bank.TryAdjustBalance(5f, BalanceChange.ChangeCause.MerchSales);

        s.Open(s.Display.TransactionTabButton);
        // Newest week comes first, and newest change first within each week. The $10 and $20 merch
        // sales show as one $30 row, the zero ticket sale shows no row, and weeks without changes
        // get no divider.
        Assert.Equal(new[]
        {
            "Week 2, Month 2", "Merch Sales +$5.00", "Ticket Sales +$1,234.50",
            "Week 4, Month 1", "Payroll -$500.00",
            "Week 1, Month 1", "Merch Sales +$30.00", "Travel Costs -$25.00", "Travel Costs -$50.00",
        }, s.Rows());
        Assert.Equal(1f, s.Transactions.scrollRect.verticalNormalizedPosition);
        // The zero ticket sale is still kept in the bank's history: five entries in week 0, though
        // that week shows three rows.
        Assert.Equal(5, bank.TransactionHistory.Count(t => t.Week == 0));

        // Closing clears the rows; opening again shows the new history.
        TestScene.Click(s.Display.ExitButton);
        Assert.Empty(s.Rows());
        bank.TryAdjustBalance(7f, BalanceChange.ChangeCause.MerchSales);
        s.Open(s.Display.TransactionTabButton);
        // The new $7 merch sale joins the $5 one just before it into a single $12 row.
        Assert.Equal(new[] { "Week 2, Month 2", "Merch Sales +$12.00", "Ticket Sales +$1,234.50" }, s.Rows().Take(3));
    }

    [Fact]
    public void GraphsDrawALinePerSeriesWithTogglesAndLabels()
    {
        s.Open(s.Display.GraphsTabButton);
        Graph graph = s.Graphs.GraphRenderer;
        LogBookGraphDisplay labels = s.Graphs.GraphDisplay;
        Assert.True(graph.gameObject.activeSelf);
        // No log entry yet: the current value drawn from the left edge.
        Assert.Equal(new[] { new Vector2(0, 1000), new Vector2(1, 1000) }, graph.Lines["cash"].Points);

        TestScene.Click(s.Display.ExitButton);
        // The $500 ticket sale lands in the second logged week, fans reach 50 in one town, and
        // $200 of advertising leaves the current cash at $1,300.
        LogBookScene.PassWeeks(1);
        Player.Instance.map.GameMap[1].Fans = 50;
        bank.TryAdjustBalance(500f, BalanceChange.ChangeCause.TicketSales);
        LogBookScene.PassWeeks(1);
        bank.TryAdjustBalance(-200f, BalanceChange.ChangeCause.Advertising);
        s.Open(s.Display.GraphsTabButton);
        Assert.Equal(new[] { "cash", "debt", "fans", "networth" }, graph.Lines.Keys.OrderBy(k => k));
        // There is one point per logged week plus the current value: 1000 at the start, 1500 after
        // the ticket sale, and 1300 now.
        Assert.Equal(new[] { new Vector2(0, 1000), new Vector2(1, 1500), new Vector2(2, 1300) }, graph.Lines["cash"].Points);
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(1, 50), new Vector2(2, 50) }, graph.Lines["fans"].Points);
        Assert.Equal(new[] { 0f, 0f, 0f }, graph.Lines["debt"].Points.Select(p => p.y));
        // With no debt, net worth matches cash point for point.
        Assert.Equal(graph.Lines["cash"].Points, graph.Lines["networth"].Points);
        Assert.Equal(LogBookScene.Colours[2], graph.Lines["debt"].Color);
        Assert.Equal(LogBookScene.Colours[2], s.Graphs.DebtToggle.text.color);
        Assert.Equal(LogBookScene.Colours[2], labels.DebtValueLabel.color);
        // The range runs from the lowest to the highest shown value, 0 to 1,500, over Weeks 1 to
        // 3.
        Assert.Equal(new[] { "0", "1,500", "Week 1", "Week 3" }, new[] { labels.MinLabel.text, labels.MaxLabel.text, labels.FirstWeekLabel.text, labels.LastWeekLabel.text });
        Assert.Equal("$1,300", labels.CashValueLabel.text);
        // The cash label is anchored at its value's share of the range: 1300 / 1500 ≈ 0.8667.
        Assert.Equal(1300f / 1500f, ((RectTransform)labels.CashValueLabel.transform).anchorMin.y, 4);
        Assert.Equal("50", labels.FansValueLabel.text);

        // Hiding cash and net worth leaves fans and debt: the range shrinks and the labels follow.
        TestScene.Click(s.Graphs.CashToggle.ToggleElement);
        TestScene.Click(s.Graphs.NetworthToggle.ToggleElement);
        Assert.Equal(new[] { "debt", "fans" }, graph.Lines.Keys.OrderBy(k => k));
        Assert.False(labels.CashValueLabel.gameObject.activeSelf);
        Assert.Equal(LogBookScene.Sprites[3], s.Graphs.CashToggle.imageToToggle.sprite);
        // Only fans (0 to 50) and debt (0) remain, so the maximum drops to 50 and the fans label
        // reaches the top anchor.
        Assert.Equal("50", labels.MaxLabel.text);
        Assert.Equal(1f, ((RectTransform)labels.FansValueLabel.transform).anchorMax.y);
        // Showing cash again restores its label, its on sprite and the 1,500 maximum.
        TestScene.Click(s.Graphs.CashToggle.ToggleElement);
        Assert.True(labels.CashValueLabel.gameObject.activeSelf);
        Assert.Equal(LogBookScene.Sprites[2], s.Graphs.CashToggle.imageToToggle.sprite);
        Assert.Equal("1,500", labels.MaxLabel.text);
    }

    [Fact]
    public void ReportsShowEachPayrollPeriodNewestFirst()
    {
        s.Open(s.Display.ReportsTabButton);
        // Before any payroll there are no reports: the notice shows, the display is hidden and no
        // buttons are made.
        Assert.True(s.Reports.NoReportsText.activeSelf);
        Assert.False(s.Reports.reportDisplayPanel.gameObject.activeSelf);
        Assert.Empty(s.Reports.buttons);
        TestScene.Click(s.Display.ExitButton);

        // Period one is a $40 ticket sale, then four weeks bring the first payroll.
        bank.TryAdjustBalance(40f, BalanceChange.ChangeCause.TicketSales);
        LogBookScene.PassWeeks(4);
        bank.TryAdjustBalance(1000f, BalanceChange.ChangeCause.TicketSales);
        bank.TryAdjustBalance(200f, BalanceChange.ChangeCause.MerchSales);
        // The loan is taken, not repaid, so the loan payments label reads $0 and the loan counts
        // as neither revenue nor expense.
        bank.TryAdjustBalance(150f, BalanceChange.ChangeCause.LoanTaken);
        // Six costs totalling $740, each with its own cause so each lands in its own label.
        float[] costs = { -300f, -100f, -150f, -50f, -60f, -80f };
        BalanceChange.ChangeCause[] causes = { BalanceChange.ChangeCause.VenueBooking, BalanceChange.ChangeCause.Travel, BalanceChange.ChangeCause.GearPurchase,
            BalanceChange.ChangeCause.Advertising, BalanceChange.ChangeCause.SongRecording, BalanceChange.ChangeCause.MerchPurchase };
        for (int i = 0; i < costs.Length; i++)
        {
            bank.TryAdjustBalance(costs[i], causes[i]);
        }
        LogBookScene.PassWeeks(4);
        // Payroll changes are negative, so negating them gives the amounts. The first is fixed at
        // $500; the second is read back and used to build the expected labels.
        float[] payroll = bank.TransactionHistory.Where(t => t.Change.Cause == BalanceChange.ChangeCause.Payroll).Select(t => -t.Change.Change).ToArray();
        Assert.Equal(500f, payroll[0]);

        s.Open(s.Display.ReportsTabButton);
        List<ReportsRangeButton> buttons = s.Reports.buttons.Select(b => b.GetComponent<ReportsRangeButton>()).ToList();
        // The newest period comes first and is the one selected, shown with the highlighted
        // sprite.
        Assert.Equal(new[] { "Week 3 - 7", "Week 0 - 3" }, buttons.Select(b => b.ButtonTitleText.text));
        Assert.Equal(new[] { LogBookScene.Sprites[1], LogBookScene.Sprites[0] }, buttons.Select(b => b.GetComponent<Button>().image.sprite));
        Assert.False(s.Reports.NoReportsText.activeSelf);
        ReportDisplayPanel report = s.Reports.reportDisplayPanel;
        Assert.True(report.gameObject.activeSelf);
        // Period two has expenses of 740 plus its payroll and revenue of 1000 + 200 = 1200. Its
        // profit is therefore 1200 - 740 - payroll = 460 - payroll.
        Assert.Equal(new[] { "$0", "$100", "$80", "$300", "$150", "$60", "$50", "$" + payroll[1], "$" + (740 + payroll[1]), "$1000", "$200", "$1200", "$" + (460 - (int)payroll[1]) },
            new[] { report.LoanPaymentsLabel, report.TravelCostsLabel, report.MerchCostsLabel, report.VenueCostsLabel, report.GearCostLabel, report.StudioCostLabel,
                report.AdCostLabel, report.BandPayrollLabel, report.TotalExpensesLabel, report.TicketSalesLabel, report.MerchSalesLabel, report.TotalRevenueLabel,
                report.TotalProfitLabel }.Select(l => l.text));

        // Selecting the older period moves the highlight and shows 40 revenue against 500 payroll,
        // a profit of $-460.
        TestScene.Click(buttons[1].GetComponent<Button>());
        Assert.Equal(new[] { LogBookScene.Sprites[0], LogBookScene.Sprites[1] }, buttons.Select(b => b.GetComponent<Button>().image.sprite));
        Assert.Equal(new[] { "$500", "$500", "$40", "$-460" }, new[] { report.BandPayrollLabel, report.TotalExpensesLabel, report.TotalRevenueLabel, report.TotalProfitLabel }.Select(l => l.text));

        // A new game has no reports.
        TestScene.Click(s.Display.ExitButton);
        // Resetting the profile clears the history, so reopening makes no report buttons.
        ProfileManager.ResetProfileData();
        s.Open(s.Display.ReportsTabButton);
        Assert.Empty(s.Reports.buttons);
    }
}
