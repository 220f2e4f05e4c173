/*
 * Drives the bank screens through their buttons the way a player would, and after each click
 * checks the bank's loans, cash, transaction history and the dialogs that come up. BankFlyout
 * builds the screen under test. It makes the location flyout and a loan row prefab whose details
 * panel points back to its row. It then makes the main, available and held panels, wires each to
 * the flyout, and gives the two loan lists the row prefab. Each test calls TestScene.Start in its
 * constructor before reading Player.Instance, and Dispose destroys the flyout. The tests assume a
 * starting cash of 1000 and three loans on offer, navigate with the flyout's action and back
 * buttons, and use the static helpers to read rows, confirm loans, pass weeks and close tutorials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The bank's flyout as the main screen holds it: the bank panel, the two loan lists and the loan row prefab.</summary>
class BankFlyout
{
    /// <summary>
    /// Field initializers run before the constructor body, so Flyout already exists when Panel
    /// parents the panels under its transform.
    /// </summary>
    public LocationFlyout Flyout = TestScene.Make<LocationFlyout>("Bank");
    public BankPanelController Main;
    public AvailableLoansPanel Available;
    public HeldLoansPanel Held;

    public BankFlyout()
    {
        // The details panel is made as a child of the row prefab and given the row as its
        // Container before the prefab goes to the loan lists, so every row in the lists carries
        // wired details.
        LoanInfoItem row = TestScene.Prefab<LoanInfoItem>("LoanInfo");
        row.LoanInformation = TestScene.Make<LoanInfoPanel>("LoanInformation", row.transform);
        row.LoanInformation.Container = row;
        Main = Panel<BankPanelController>("SubScreenContainer_Bank", row);
        Available = Panel<AvailableLoansPanel>("AvailableLoans", row);
        Held = Panel<HeldLoansPanel>("HeldLoans", row);
        // Main gets both lists and is the flyout's FirstPanel; the tests expect its intro dialogue
        // right after Open.
        Main.availableLoansPanel = Available;
        Main.viewLoansPanel = Held;
        Flyout.FirstPanel = Main;
    }

    /// <summary>
    /// Every panel gets flyoutBase set to this flyout; only LoanListPanel subtypes, the available
    /// and held lists, also get the row prefab.
    /// </summary>
    T Panel<T>(string name, LoanInfoItem row) where T : FlyoutPanel
    {
        T panel = TestScene.Make<T>(name, Flyout.transform);
        panel.flyoutBase = Flyout;
        if (panel is LoanListPanel list)
        {
            list.LoanInfoPrefab = row;
        }
        return panel;
    }

    /// <summary>What the main screen's bank button does.</summary>
    public void Open()
    {
        // The engine loop is stepped once after the push, so the flyout is on top before the
        // assertions read TestScene.Top.
        CanvasStack.Push(Flyout.GetComponent<Canvas>(), true);
        EngineLoop.Step();
    }

    public string Dialogue
    {
        get { return Flyout.DialogueText.text; }
    }

    public static List<LoanInfoItem> Rows(LoanListPanel panel)
    {
        // Rows come back in the list parent's child order. A child without a LoanInfoItem gives a
        // null entry, because Unity's GetComponent returns null when the component is missing.
        return panel.LoanListParent.transform.Cast<Transform>().Select(t => t.GetComponent<LoanInfoItem>()).ToList();
    }

    /// <summary>Opens a row's details and clicks its Take or Repay button (after setting the slider).</summary>
    public static void Confirm(LoanInfoItem row, float slider = 0f)
    {
        // The show button toggles the details, as the second test shows, so it is clicked only
        // when they are hidden; a click on an open row would close them.
        if (!row.LoanInformation.gameObject.activeSelf)
        {
            TestScene.Click(row.ShowInfoButton);
        }
        // The slider value matters only for a repayment, where it is the fraction of the debt: 0.5
        // on a 1200 debt pays 600. When a loan is taken it is left at 0.
        row.LoanInformation.RepaySlider.value = slider;
        TestScene.Click(row.LoanInformation.ConfirmActionButton);
    }

    /// <summary>A week passes as after a gig, with the payroll notice at a month's start answered.</summary>
    public static void PassWeek()
    {
        Calendar.AdvanceTime(() => { });
        // More than one notice can be stacked, so the loop keeps clicking OK until some other
        // canvas is on top.
        while (TestScene.Top == InformationPanel.Instance.GetComponent<Canvas>())
        {
            TestScene.Click(InformationPanel.Instance.okButton);
        }
    }

    public static void Close(TutorialContextPanel tutorial)
    {
        TestScene.Click(tutorial.ExitButton);
    }

    public void Destroy()
    {
        // Unity's Destroy is deferred, so a step runs to finish it before the next test builds its
        // own flyout.
        UnityEngine.Object.Destroy(Flyout.gameObject);
        EngineLoop.Step();
    }
}

public class BankTests : IDisposable
{
    BankFlyout b;
    Bank bank;
    TutorialContextPanel tutorial;

    public BankTests()
    {
        TestScene.Start();
        bank = Player.Instance.bank;
        tutorial = TestScene.UI.tutorialContextPanel;
        b = new BankFlyout();
    }

    public void Dispose()
    {
        // xUnit calls Dispose after each test in this class.
        b.Destroy();
    }

    [Fact]
    public void TheBankLendsAndIsRepaid()
    {
        b.Open();
        Assert.Equal(b.Flyout.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal(Localization.Get("bank_main_introDialogue"), b.Dialogue);
        Assert.Equal("Available Loans", b.Flyout.Action1Label.text);
        Assert.Equal("Current Loans", b.Flyout.Action2Label.text);

        TestScene.Click(b.Flyout.Action1Button);
        Assert.Equal(Localization.Get("bank_availLoans_loansDialogue"), b.Dialogue);
        List<LoanInfoItem> rows = BankFlyout.Rows(b.Available);
        Assert.Equal(3, rows.Count);
        // Row 1 is checked against AvailableLoans[1], which relies on the rows following the
        // bank's offer order.
        Loan offer = bank.AvailableLoans[1];
        // With "#,0.##" the header drops trailing zeros: 1500 shows "$1,500" and 1500.5 shows
        // "$1,500.5".
        Assert.Equal(string.Format("${0:#,0.##}", offer.InitialValue), rows[1].HeaderLabel.text);
        Assert.Equal(string.Format("Repay ${0:#,0.##} over {1} weeks", offer.CurrentValue, offer.Term), rows[1].SubHeaderLabel.text);
        // Opening row 1 closes row 0, so only one row's details are open at a time.
        TestScene.Click(rows[0].ShowInfoButton);
        TestScene.Click(rows[1].ShowInfoButton);
        Assert.False(rows[0].LoanInformation.gameObject.activeSelf);
        Assert.True(rows[1].LoanInformation.OfferedLoanPanel.activeSelf);
        // The "0.00%" format multiplies by 100: a rate of 0.12 shows as "12.00%".
        Assert.Equal(string.Format("Weekly Payment: ${0:#,0.00}\nInterest Rate: {1:0.00%}", offer.MinPayment, Mathfx.RoundSignificant(offer.AnnualInterestRate, 2)),
            rows[1].LoanInformation.OfferDetails.text);
        TestScene.Click(rows[1].LoanInformation.ConfirmActionButton);
        // Taking the loan moves it into HeldLoans, adds InitialValue to the starting 1000, logs a
        // LoanTaken change of that amount and drops its row from the offer list, which goes from 3
        // rows to 2.
        Assert.Equal(new[] { offer }, bank.HeldLoans);
        Assert.Equal(1000f + offer.InitialValue, bank.Cash);
        Assert.Equal(BalanceChange.ChangeCause.LoanTaken, bank.TransactionHistory.Last().Change.Cause);
        Assert.Equal(offer.InitialValue, bank.TransactionHistory.Last().Change.Change);
        Assert.Equal(2, BankFlyout.Rows(b.Available).Count);

        TestScene.Click(b.Flyout.BackButton);
        TestScene.Click(b.Flyout.Action2Button);
        Assert.Equal(Localization.Get("bank_viewLoansDialogue_held"), b.Dialogue);
        LoanInfoItem held = BankFlyout.Rows(b.Held).Single();
        // A held row's header shows what is still owed, CurrentValue, not the amount lent.
        Assert.Equal(string.Format("${0:#,0.##}", offer.CurrentValue), held.HeaderLabel.text);
        Assert.Equal(string.Format("Weekly Payment: ${0:#,0.##}", offer.MinPayment), held.SubHeaderLabel.text);
        TestScene.Click(held.ShowInfoButton);
        Assert.True(held.LoanInformation.PayableLoanPanel.activeSelf);
        // A slider value of 1 selects the whole current debt.
        held.LoanInformation.RepaySlider.value = 1f;
        Assert.Equal(string.Format("${0:#,0.00}", offer.CurrentValue), held.LoanInformation.RepaySliderLabel.text);
        // The debt is read before the confirm, because repaying changes CurrentValue.
        float owed = offer.CurrentValue;
        TestScene.Click(held.LoanInformation.ConfirmActionButton);
        Assert.Empty(bank.HeldLoans);
        // The 2 is the decimal precision of the float comparison.
        Assert.Equal(1000f + offer.InitialValue - owed, bank.Cash, 2);
        AchievementPanel panel = TestScene.UI.achievementPanel;
        // A loan repaid in the week it was taken unlocks "loanpayback5", and its panel comes up
        // over the flyout. The held rows are checked only after that panel is dismissed.
        Assert.Equal(panel.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("Pay back a loan within 5 turns – Honest Abe", panel.messageLabel.text);
        Assert.True(Player.Instance.achievementHandler.UnlockedValues["loanpayback5"]);
        TestScene.Click(panel.buttonConfirm);
        Assert.Empty(BankFlyout.Rows(b.Held));
        Assert.True(b.Held.EmptyListLabel.gameObject.activeSelf);
        Assert.Equal(Localization.Get("bank_viewLoans_noLoansToDisplayText"), b.Held.EmptyListLabel.text);

        // The first Back leaves the held list for the main panel; the second closes the flyout.
        TestScene.Click(b.Flyout.BackButton);
        TestScene.Click(b.Flyout.BackButton);
        Assert.False(b.Flyout.gameObject.activeSelf);
        b.Open();
        Assert.Equal(Localization.Get("bank_main_returnDialogue"), b.Dialogue);
    }

    [Fact]
    public void AtMostThreeLoansAreHeldWithAWarningAtTwo()
    {
        // The band name shows up later in the dialogue for three held loans.
        Player.Instance.BandName = "The Testers";
        LoanButton[] buttons = new LoanButton[3];
        // Each LoanButton's id picks the offer with the same index. The checks below show a button
        // hidden when its index has no offer, and relabelled when the offers shift.
        for (int i = 0; i < 3; i++)
        {
            buttons[i] = TestScene.Make<LoanButton>("LoanButton" + i, b.Available.transform);
            buttons[i].id = i;
            buttons[i].On();
        }
        b.Open();
        TestScene.Click(b.Flyout.Action2Button);
        Assert.Equal(Localization.Get("bank_viewLoansDialogue_none"), b.Dialogue);
        TestScene.Click(b.Flyout.BackButton);

        TestScene.Click(b.Flyout.Action1Button);
        // The button format "#,0.00" always keeps cents: 1500 shows "$1,500.00".
        Assert.Equal(string.Format("${0:#,0.00}", bank.AvailableLoans[2].InitialValue), buttons[2].label.text);
        BankFlyout.Confirm(BankFlyout.Rows(b.Available)[0]);
        // With one loan taken only two offers are left, so button 2 is hidden and button 0 now
        // shows the offer that moved to index 0.
        Assert.False(buttons[2].gameObject.activeSelf);
        Assert.Equal(string.Format("${0:#,0.00}", bank.AvailableLoans[0].InitialValue), buttons[0].label.text);
        BankFlyout.Confirm(BankFlyout.Rows(b.Available)[0]);
        Assert.Equal(2, bank.HeldLoans.Count);
        // With two loans held, opening the last row's details also brings up the "CAREFUL WITH
        // DEBT" tutorial, and the details stay open beneath it.
        LoanInfoItem last = BankFlyout.Rows(b.Available).Single();
        TestScene.Click(last.ShowInfoButton);
        Assert.Equal(tutorial.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("CAREFUL WITH DEBT", tutorial.Title.text);
        Assert.True(last.LoanInformation.gameObject.activeSelf);
        BankFlyout.Close(tutorial);
        TestScene.Click(last.ShowInfoButton);
        Assert.False(last.LoanInformation.gameObject.activeSelf);
        TestScene.Click(b.Flyout.BackButton);
        TestScene.Click(b.Flyout.Action1Button);
        // The rows are rebuilt when the list is entered again, so the row is read afresh; this
        // time no warning comes up over the flyout.
        last = BankFlyout.Rows(b.Available).Single();
        TestScene.Click(last.ShowInfoButton);
        Assert.Equal(b.Flyout.GetComponent<Canvas>(), TestScene.Top);

        // The third loan empties the offer list, and the list switches to its no-loans dialogue
        // and explanation.
        TestScene.Click(last.LoanInformation.ConfirmActionButton);
        Assert.Equal(3, bank.HeldLoans.Count);
        Assert.Empty(BankFlyout.Rows(b.Available));
        Assert.Equal(Localization.Get("bank_availLoans_noLoansDialogue"), b.Dialogue);
        Assert.Equal(Localization.Get("bank_availLoans_noLoansExplaination"), b.Available.EmptyListLabel.text);
        TestScene.Click(b.Available.ExitButton);
        TestScene.Click(b.Flyout.Action2Button);
        Assert.Equal(3, BankFlyout.Rows(b.Held).Count);
        Assert.Equal("You carry three loans for The Testers. Pay one off before taking another.", b.Dialogue);
        TestScene.Click(b.Flyout.BackButton);

        // A week later the bank offers loans again (the third button is back at the next change of
        // cash), but a fourth is refused.
        BankFlyout.PassWeek();
        Assert.Equal(3, bank.AvailableLoans.Count);
        bank.TryAdjustBalance(100, BalanceChange.ChangeCause.TicketSales);
        TestScene.Click(b.Flyout.Action1Button);
        Assert.True(buttons[2].gameObject.activeSelf);
        // Cash is saved so the check can show that the refused fourth loan changes neither the
        // cash nor the held count.
        float cash = bank.Cash;
        BankFlyout.Confirm(BankFlyout.Rows(b.Available)[0]);
        Assert.Equal(InformationPanel.Instance.GetComponent<Canvas>(), TestScene.Top);
        Assert.StartsWith("You have reached the maximum number of loans.", InformationPanel.Instance.messageLabel.text);
        Assert.Equal(3, bank.HeldLoans.Count);
        Assert.Equal(cash, bank.Cash);
        TestScene.Click(InformationPanel.Instance.okButton);
    }

    [Fact]
    public void PartRepaymentPaysDownAndALatePayoffEarnsNoAchievement()
    {
        Player.Instance.map.SetupAsHomeTown(Player.Instance.map.GameMap[0]);
        b.Open();
        TestScene.Click(b.Flyout.Action1Button);
        BankFlyout.Confirm(BankFlyout.Rows(b.Available)[0]);
        Loan loan = bank.HeldLoans.Single();
        TestScene.Click(b.Flyout.BackButton);
        TestScene.Click(b.Flyout.Action2Button);
        LoanInfoItem row = BankFlyout.Rows(b.Held).Single();
        TestScene.Click(row.ShowInfoButton);
        // The slider at 0.5 must select half of what is owed: a debt of 1200 shows "$600.00".
        float owed = loan.CurrentValue, cash = bank.Cash, half = owed / 2f;
        row.LoanInformation.RepaySlider.value = 0.5f;
        Assert.Equal(string.Format("${0:#,0.00}", half), row.LoanInformation.RepaySliderLabel.text);
        TestScene.Click(row.LoanInformation.ConfirmActionButton);
        // A part repayment keeps the same Loan object and lowers its debt and the cash by the same
        // half. It also resets the slider and its label and logs a LoanPayment.
        Assert.Same(loan, bank.HeldLoans.Single());
        Assert.Equal(owed - half, loan.CurrentValue, 2);
        Assert.Equal(cash - half, bank.Cash, 2);
        Assert.Equal(string.Format("${0:#,0.##}", loan.CurrentValue), row.HeaderLabel.text);
        Assert.Equal(0f, row.LoanInformation.RepaySlider.value);
        Assert.Equal("$0.00", row.LoanInformation.RepaySliderLabel.text);
        Assert.Equal(BalanceChange.ChangeCause.LoanPayment, bank.TransactionHistory.Last().Change.Cause);

        // Five weeks of minimum payments, then the rest: too late for the achievement.
        TestScene.Click(b.Flyout.BackButton);
        // Both Back clicks close the flyout before the weeks pass.
        TestScene.Click(b.Flyout.BackButton);
        float left = loan.CurrentValue;
        BankFlyout.PassWeek();
        // One week takes the remaining debt divided by Term: 600 left on a 12-week term leaves
        // 550. Age counts the weeks passed.
        Assert.Equal(left - left / loan.Term, loan.CurrentValue, 2);
        Assert.Equal(1, loan.Age);
        for (int week = 2; week <= 5; week++)
        {
            BankFlyout.PassWeek();
        }
        Assert.Equal(5, loan.Age);
        // A second loan covers the rest (its row's details bring the two-loan warning).
        b.Open();
        TestScene.Click(b.Flyout.Action1Button);
        BankFlyout.Confirm(BankFlyout.Rows(b.Available)[0]);
        TestScene.Click(b.Flyout.BackButton);
        TestScene.Click(b.Flyout.Action2Button);
        // Two loans are held now, so the row is picked by the loan it shows.
        row = BankFlyout.Rows(b.Held).Single(r => r.ToShow == loan);
        Assert.Equal(string.Format("${0:#,0.##}", loan.CurrentValue), row.HeaderLabel.text);
        TestScene.Click(row.ShowInfoButton);
        BankFlyout.Close(tutorial);
        // The details are already open, so Confirm only sets the slider to 1 and clicks; this pays
        // off the whole remaining debt.
        BankFlyout.Confirm(row, 1f);
        Assert.DoesNotContain(loan, bank.HeldLoans);
        // At age 5 the payoff is too late, so no achievement panel covers the flyout.
        Assert.Equal(b.Flyout.GetComponent<Canvas>(), TestScene.Top);
        Assert.False(Player.Instance.achievementHandler.UnlockedValues["loanpayback5"]);
        Assert.Single(BankFlyout.Rows(b.Held));
    }

    [Fact]
    public void TheExpensesPanelShowsPayrollAndEachLoansPayment()
    {
        b.Open();
        TestScene.Click(b.Flyout.Action1Button);
        BankFlyout.Confirm(BankFlyout.Rows(b.Available)[0]);
        BankFlyout.Confirm(BankFlyout.Rows(b.Available)[0]);
        // The expenses panel is built on its own here, with a loan line prefab, and On fills its
        // labels and one line per held loan.
        ExpenseInfoPanel expenses = TestScene.Make<ExpenseInfoPanel>();
        LogBookLoanExpenseInfo line = TestScene.Prefab<LogBookLoanExpenseInfo>("LoanLine");
        line.gameObject.AddComponent<Image>();
        expenses.LoanInfoLinePrefab = line.gameObject;
        expenses.On();

        IList<Loan> loans = bank.HeldLoans;
        float weekly = loans[0].MinPayment + loans[1].MinPayment;
        // Payroll is a fixed $500 a month. The weekly total uses "#,0", which rounds to whole
        // dollars: 123.45 shows "$123".
        Assert.Equal("$500.00", expenses.payrollAmountLabel.text);
        Assert.Equal("$500", expenses.expensesPerMonthAmountLabel.text);
        Assert.Equal(string.Format("${0:#,0.00}", weekly), expenses.fromLoansAmountLabel.text);
        Assert.Equal(string.Format("${0:#,0}", weekly), expenses.expensesPerWeekAmountLabel.text);
        Assert.Equal(2, expenses.LoansToShow.Count);
        Assert.Equal(2, expenses.LoanDataDisplayPanel.transform.Cast<Transform>().Count());
        LogBookLoanExpenseInfo second = expenses.LoansToShow[1];
        // Lines are named by their position in the list, so the second held loan is "Loan 2".
        Assert.Equal("Loan 2", second.loanNameLabel.text);
        Assert.Equal(string.Format("${0:#,0.00}", loans[1].CurrentValue), second.amountOwedLabel.text);
        Assert.Equal(string.Format("${0:#,0.00}", loans[1].MinPayment), second.weeklyPaymentLabel.text);

        // Closed and opened again after a loan is repaid, it lists what is held then.
        expenses.gameObject.SetActive(false);
        bank.RepayLoan(loans[0], loans[0].CurrentValue);
        expenses.gameObject.SetActive(true);
        // The step lets the panel rebuild after it is re-enabled and lets Unity finish destroying
        // the old lines. The one remaining loan is then named "Loan 1".
        EngineLoop.Step();
        Assert.Equal("Loan 1", expenses.LoansToShow.Single().loanNameLabel.text);
        Assert.Single(expenses.LoanDataDisplayPanel.transform.Cast<Transform>());
        Assert.Equal(string.Format("${0:#,0.00}", bank.HeldLoans[0].MinPayment), expenses.fromLoansAmountLabel.text);
        // The panel is not part of BankFlyout, so the test destroys it itself.
        UnityEngine.Object.Destroy(expenses.gameObject);
    }

    [Fact]
    public void ShortOfMoneyTheGameTeachesLoansThenPointsToTheBank()
    {
        // 100000 units of the first merch type costs more than the starting cash. The cost is
        // worked out the same way the message below prints it.
        MerchType shirts = Player.Instance.merch.AvailableMerch[0];
        int units = 100000;
        float cost = units * shirts.UnitCostForOrderSize(units);
        // The first failed purchase shows the "SHORT ON CASH" tutorial. The second shows an
        // information panel with the cost and a pointer to the bank.
        Assert.False(shirts.TryPurchaseUnits(units));
        Assert.Equal(tutorial.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("SHORT ON CASH", tutorial.Title.text);
        Assert.Equal("You don't have enough money for that.", tutorial.Content.text);
        BankFlyout.Close(tutorial);

        Assert.False(shirts.TryPurchaseUnits(units));
        InformationPanel info = InformationPanel.Instance;
        Assert.Equal(info.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal(string.Format("You need ${0:#,0.00} for that. The bank may lend it to you.", cost), info.messageLabel.text);
        TestScene.Click(info.okButton);

        // With three loans held the bank can lend no more.
        while (bank.HeldLoans.Count < Bank.MaxHeldLoans)
        {
            // Loans are taken straight from the bank until MaxHeldLoans is reached, after which
            // the message drops the bank hint.
            bank.TakeLoan(bank.AvailableLoans[0]);
        }
        Assert.False(shirts.TryPurchaseUnits(units));
        Assert.Equal(string.Format("You need ${0:#,0.00} for that, and you don't have it.", cost), info.messageLabel.text);
        TestScene.Click(info.okButton);
        // The failed purchases spent nothing: cash is the starting 1000 plus every loan taken.
        Assert.Equal(1000f + bank.HeldLoans.Sum(l => l.InitialValue), bank.Cash);
    }
}
