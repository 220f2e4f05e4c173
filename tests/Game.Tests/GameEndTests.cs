/*
 * Plays short tours through GigScene and checks the game end screen. It covers success on net
 * worth or on towns visited, failure on a missed loan payment or payroll, and what Continue and
 * Exit do afterwards. GigAndWeek runs one cheated gig on a tour of the given venues, leaves the
 * results with Escape and confirms the achievements; by then a week has passed and the end screen,
 * if any, is on top. The tests set up each ending directly: they adjust cash with Cheating
 * changes, set the calendar week, or mark towns visited.
 */
using UnityEngine;
using Xunit;

public class GameEndTests
{
    static GameEndScreen End { get { return GigScene.End; } }

    /// <summary>Plays a one-gig tour and leaves its results and achievements, so a week passes.</summary>
    static void GigAndWeek(params Venue[] venues)
    {
        GigScene.CheatGig(GigScene.StartTour(venues));
        TestScene.Press(KeyCode.Escape);
        GigScene.ConfirmAchievements();
    }

    [Fact]
    public void AMillionInNetWorthShowsSuccessAndContinuePlaysOnWithoutAnotherEnd()
    {
        GigScene.Open();
        Player.Instance.BandName = "The Northern Lights";
        Player.Instance.bank.TryAdjustBalance(1000000, BalanceChange.ChangeCause.Cheating);
        // The tour has two venues but only one gig is played, and the tour is gone once the
        // success screen shows.
        GigAndWeek(GigScene.Venue("Ottawa", 100, 8, 2), GigScene.Venue("Toronto", 100, 8, 2));

        Assert.Equal(End.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("SUCCESS", End.title.text);
        Assert.Equal("A net worth of a million dollars! You made it big with The Northern Lights.", End.summary.text);
        Assert.True(End.ContinueButton.activeSelf);
        Assert.Null(TourProfileData.ActiveTour);

        // Continue sets GameEndContinue and hides the end screen, and the tour's second gig never
        // comes up.
        TestScene.Click(GigScene.Continue);
        Assert.True(Player.Instance.calendar.GameEndContinue);
        Assert.False(End.gameObject.activeSelf);
        // The ended tour opens no second gig.
        Assert.False(GigScene.Prompt.gameObject.activeSelf);
        Assert.Null(TourProfileData.ActiveTour);
        // The band unpaid at the month's start ends nothing now, nor the next new game.
        Player.Instance.calendar.Week = 3;
        // Adjusting by 100 minus the cash leaves exactly $100, whatever the balance was.
        Player.Instance.bank.TryAdjustBalance(100 - Player.Instance.bank.Cash, BalanceChange.ChangeCause.Cheating);
        GigAndWeek(GigScene.Venue("Montreal", 100, 8, 2));
        Assert.Equal(4, Calendar.Instance.Week);
        Assert.False(End.gameObject.activeSelf);
        Assert.Equal(GigScene.Feed.canvas, TestScene.Top);
        GigScene.Open();
        GigAndWeek(GigScene.Venue("Montreal", 100, 8, 2));
        Assert.False(End.gameObject.activeSelf);
    }

    [Fact]
    public void HalfTheTownsVisitedShowsSuccessAndExitClearsTheSaveForTheStartScreen()
    {
        GigScene.Open();
        // 14 of the 30 towns played; Quebec City makes 15.
        Player.Instance.map.GameMap.GetRange(0, 14).ForEach(t => t.Visited = true);
        GigAndWeek(GigScene.Venue("Quebec City", 100, 8, 2));

        Assert.Equal(End.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("SUCCESS", End.title.text);
        Assert.Equal("Half the towns in Canada have seen your artists play. The whole country knows your songs.", End.summary.text);
        // The save exists until Exit. Exit then deletes it, hides the top bar and leaves only the
        // start menu on the canvas stack.
        Assert.True(ProfileManager.ProfileExists);

        TestScene.Click(GigScene.Exit);
        Assert.False(ProfileManager.ProfileExists);
        Assert.False(TestScene.TopBar.gameObject.activeSelf);
        Assert.Equal(new[] { TestScene.StartMenu.GetComponent<Canvas>() }, TestScene.Stack());
    }

    [Fact]
    public void AMissedLoanPaymentOrPayrollShowsFailureWithoutContinue()
    {
        // Bankruptcy: $1 left when the loan's weekly payment falls due.
        GigScene.Open();
        Bank bank = Player.Instance.bank;
        bank.TakeLoan(bank.AvailableLoans[0]);
        // The adjustment leaves exactly $1 before the week's loan payment falls due.
        bank.TryAdjustBalance(1 - bank.Cash, BalanceChange.ChangeCause.Cheating);
        float due = bank.HeldLoans[0].MinPayment;
        RectTransform exit = End.ExitButton.GetComponent<RectTransform>();
        // The exit button gets a fixed size, and its x position is checked below. With Continue
        // hidden it sits at half the end screen's width; after a win it goes back to 0.
        exit.sizeDelta = new Vector2(160, 30);
        GigAndWeek(GigScene.Venue("Ottawa", 100, 0, 0));
        Assert.Equal(End.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("FAILURE", End.title.text);
        Assert.Equal("A loan payment was missed. The bank took everything from your artists.", End.summary.text);
        Assert.False(End.ContinueButton.activeSelf);
        Assert.Equal(End.GetComponent<RectTransform>().rect.width / 2, exit.anchoredPosition.x);
        // The payment is still taken, leaving 1 minus the payment due, below zero.
        Assert.Equal(1 - due, bank.Cash, 2);
        TestScene.Click(GigScene.Exit);

        // The band unpaid: $100 at the month's start, when $500 is due.
        GigScene.Open();
        Player.Instance.calendar.Week = 3;
        bank.TryAdjustBalance(100 - bank.Cash, BalanceChange.ChangeCause.Cheating);
        GigAndWeek(GigScene.Venue("Ottawa", 100, 0, 0));
        Assert.Equal(End.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("FAILURE", End.title.text);
        Assert.Equal("There was no money to pay your artists, so the band split up.", End.summary.text);
        Assert.False(End.ContinueButton.activeSelf);
        // Payroll is taken anyway: 100 − 500 = −400.
        Assert.Equal(-400, bank.Cash, 2);
        TestScene.Click(GigScene.Exit);

        // A later win on the same screen shows Continue, and Exit where it stood.
        GigScene.Open();
        // The same Bank object is reused across the three sections; this win comes after two
        // failures on the same end screen.
        bank.TryAdjustBalance(1000000, BalanceChange.ChangeCause.Cheating);
        GigAndWeek(GigScene.Venue("Ottawa", 100, 0, 0));
        Assert.Equal("SUCCESS", End.title.text);
        Assert.True(End.ContinueButton.activeSelf);
        Assert.Equal(0, exit.anchoredPosition.x);
        TestScene.Click(GigScene.Exit);
    }
}
