/*
 * Drives the start menu's New Game, Continue, Credits, back-to-menu and quit paths. It checks the
 * canvas stack, cash, home town and save that each path leaves behind. ReopenMenu clears the stack
 * and shows the menu, as the in-game back button does. LoadOverAChange reads what the save holds
 * by changing cash inside a save batch and then loading over it. Quitting is seen through
 * EngineLoop.QuitRequested. The QuitRequested helper resets that value through its non-public
 * setter, so one test's quit does not carry into later tests.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartMenuTests
{
    static Canvas Menu
    {
        get { return TestScene.StartMenu.GetComponent<Canvas>(); }
    }

    /// <summary>Back on the start menu, as the game's back-to-menu button leaves it.</summary>
    static void ReopenMenu()
    {
        CanvasStack.Clear();
        TestScene.StartMenu.Show();
    }

    [Fact]
    public void NewGameWithoutASaveResetsAndGoesToHomeTownSelection()
    {
        TestScene.Start();
        HomeTownScene.Build();
        // The cash change is cleared away with the save, so New Game meets no save and resets
        // without asking.
        Player.Instance.bank.TryAdjustBalance(500, BalanceChange.ChangeCause.Cheating);
        ProfileManager.Clear();
        Assert.False(TestScene.StartMenu.ContinueGame.gameObject.activeSelf);

        TestScene.Click(TestScene.StartMenu.NewGame);

        // A new game starts at 1000 cash with three loans offered. No profile exists until a home
        // town is chosen.
        Assert.Equal(1000, Player.Instance.bank.Cash);
        Assert.Equal(3, Player.Instance.bank.AvailableLoans.Count);
        Assert.False(ProfileManager.ProfileExists);
        Assert.Equal(new[] { HomeTownScene.Welcome.canvas, HomeTownScene.Panel.canvas }, TestScene.Stack());
    }

    [Fact]
    public void NewGameOverASaveAsksFirstCancelKeepsItConfirmResetsIt()
    {
        TestScene.Start();
        HomeTownScene.NewGameWithHomeTown("Halifax");
        Player.Instance.bank.TryAdjustBalance(500, BalanceChange.ChangeCause.Cheating);
        ReopenMenu();
        Assert.True(TestScene.StartMenu.ContinueGame.gameObject.activeSelf);
        ConfirmationPanel confirm = TestScene.UI.confirmationPanel;

        TestScene.Click(TestScene.StartMenu.NewGame);
        Assert.Equal("Are you sure you want to start a new game?\nThis will remove your previous save.", confirm.messageLabel.text);
        TestScene.Click(confirm.cancelButton);
        Assert.Equal(new[] { Menu }, TestScene.Stack());
        // Cancel leaves the earlier save in place: 1000 starting cash plus 500 gives 1500.
        Assert.Equal(1500, LoadOverAChange());

        TestScene.Click(TestScene.StartMenu.NewGame);
        TestScene.Click(confirm.confirmButton);
        Assert.Equal(new[] { HomeTownScene.Welcome.canvas, HomeTownScene.Panel.canvas }, TestScene.Stack());
        Assert.Equal(1000, Player.Instance.bank.Cash);
        Assert.False(Player.Instance.map.HasHomeTown);
        // Confirming saved the reset state right away. Loading gives back 1000 cash and no home
        // town.
        Assert.Equal(1000, LoadOverAChange());
        Assert.False(Player.Instance.map.HasHomeTown);
    }

    /// <summary>The cash the save holds: changed unsaved in memory, then loaded.</summary>
    static float LoadOverAChange()
    {
        // The 123 added inside the batch is never saved, so the value returned is what the file
        // holds.
        ProfileManager.PushSaveBatch();
        Player.Instance.bank.TryAdjustBalance(123, BalanceChange.ChangeCause.Cheating);
        Assert.True(ProfileManager.Load());
        ProfileManager.PopSaveBatch();
        return Player.Instance.bank.Cash;
    }

    [Fact]
    public void ContinueLoadsTheSaveAndShowsTheMainScreenOrHomeTownSelection()
    {
        TestScene.Start();
        HomeTownScene.NewGameWithHomeTown("Halifax");
        Player.Instance.bank.TryAdjustBalance(500, BalanceChange.ChangeCause.Cheating);
        ReopenMenu();
        ProfileManager.PushSaveBatch();
        // Only the 1500 saved before the batch survives. Continue loads over the unsaved 700.
        Player.Instance.bank.TryAdjustBalance(700, BalanceChange.ChangeCause.Cheating);

        TestScene.Click(TestScene.StartMenu.ContinueGame);
        ProfileManager.PopSaveBatch();
        Assert.Equal(1500, Player.Instance.bank.Cash);
        Assert.Equal(new[] { TestScene.MainScreen }, TestScene.Stack());
        Assert.True(TestScene.TopBar.gameObject.activeSelf);

        // A save made before any home town was chosen continues to the home-town selection.
        TestScene.Fresh();
        ProfileManager.Save();
        ReopenMenu();
        TestScene.Click(TestScene.StartMenu.ContinueGame);
        Assert.Equal(new[] { HomeTownScene.Welcome.canvas, HomeTownScene.Panel.canvas }, TestScene.Stack());
    }

    [Fact]
    public void CreditsScrollAndCloseWithTheButtonOrEscape()
    {
        TestScene.Start();
        CreditsPanel credits = TestScene.Credits.GetComponent<CreditsPanel>();
        if (credits == null)
        {
            credits = TestScene.Credits.gameObject.AddComponent<CreditsPanel>();
            TestScene.Wire(credits);
        }
        // The panel only scrolls while pan is on.
        credits.pan = true;

        TestScene.Click(TestScene.StartMenu.CreditsButton);
        Assert.Equal(TestScene.Credits, TestScene.Top);
        Assert.InRange(credits.scrollbar.value, 0.99f, 1f);
        // The scrollbar starts at 1 (the top). After 15 s it is near 0.5, so a full scroll takes
        // about 30 s. By 35 s it rests at 0 and pan has switched itself off.
        EngineLoop.Run(15, 1f);
        Assert.InRange(credits.scrollbar.value, 0.45f, 0.55f);
        EngineLoop.Run(20, 1f);
        Assert.Equal(0f, credits.scrollbar.value);
        Assert.False(credits.pan);
        TestScene.Click(credits.ExitButton);
        Assert.Equal(new[] { Menu }, TestScene.Stack());

        TestScene.Click(TestScene.StartMenu.CreditsButton);
        // Reopening starts back at the top with pan still off.
        Assert.Equal(1f, credits.scrollbar.value);
        Assert.False(credits.pan);
        TestScene.Press(KeyCode.Escape);
        Assert.Equal(new[] { Menu }, TestScene.Stack());
        // Escape closes the credits without quitting, even though the menu is under them.
        Assert.False(EngineLoop.QuitRequested);
    }

    [Fact]
    public void BackToMenuReturnsAndQuitAsksFirst()
    {
        TestScene.Start();
        HomeTownScene.NewGameWithHomeTown("Halifax");
        BackToMenu back = TestScene.Make<BackToMenu>();
        back.AdPanel = TestScene.Make<AdvertisingFlyout>();
        back.TourPlanning = TestScene.Make<TourPlanningScreen>("TourPlanning");
        // Pressed returns to the start menu as the only canvas and hides the top bar.
        back.On().Pressed();
        Assert.Equal(new[] { Menu }, TestScene.Stack());
        Assert.False(TestScene.TopBar.gameObject.activeSelf);
        Object.Destroy(back.AdPanel.gameObject);
        Object.Destroy(back.TourPlanning.gameObject);
        Object.Destroy(back.gameObject);

        QuitGameButton quit = TestScene.Make<QuitGameButton>().On();
        // Right after On the button's object is inactive, yet ExitPressed still raises the
        // question.
        Assert.False(quit.gameObject.activeSelf);
        ConfirmationPanel confirm = TestScene.UI.confirmationPanel;
        try
        {
            quit.ExitPressed();
            Assert.Equal("Are you sure you want to quit?", confirm.messageLabel.text);
            TestScene.Click(confirm.cancelButton);
            Assert.False(EngineLoop.QuitRequested);
            Assert.Equal(Menu, TestScene.Top);
            quit.ExitPressed();
            TestScene.Click(confirm.confirmButton);
            Assert.True(EngineLoop.QuitRequested);

            // Escape quits from the start menu, but only while it is on top.
            QuitRequested(false);
            quit.ExitPressed();
            // While the question is on top, Escape neither quits nor closes it.
            TestScene.Press(KeyCode.Escape);
            Assert.False(EngineLoop.QuitRequested);
            TestScene.Click(confirm.cancelButton);
            TestScene.Press(KeyCode.Escape);
            Assert.True(EngineLoop.QuitRequested);
        }
        finally
        {
            QuitRequested(false);
            Object.Destroy(quit.gameObject);
        }
    }

    static void QuitRequested(bool value)
    {
        // QuitRequested has a non-public setter, so reflection is the only way to reset it between
        // tests.
        typeof(EngineLoop).GetProperty("QuitRequested").GetSetMethod(true).Invoke(null, new object[] { value });
    }
}
