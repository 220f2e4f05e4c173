/*
 * Starts a fresh game through the test scene and checks that the player comes up with every part
 * in place, that the logo canvas sits over the start menu on the canvas stack, and that the bank
 * opens with 1000 cash and three loans on offer.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartCreatesThePlayerAndShowsTheLogoOverTheStartMenu()
    {
        TestScene.Start();

        Player player = Player.Instance;
        Assert.NotNull(player.calendar);
        Assert.NotNull(player.map.GameMap);
        Assert.NotEmpty(player.map.GameMap);
        Assert.NotNull(player.bank);
        Assert.NotNull(player.merch);
        Assert.NotNull(player.logBook);
        Assert.NotNull(player.consultant);
        Assert.NotNull(player.gear);
        Assert.NotNull(player.studio);
        Assert.NotNull(player.reports);
        Assert.NotNull(player.performanceHistory);
        Assert.NotNull(player.achievementHandler);
        Assert.NotNull(player.facebook);
        Assert.NotNull(player.twitter);
        Assert.Equal(2, TestScene.StackAfterStart.Count);
        Assert.Equal(TestScene.StartCanvas.logoCanvas, TestScene.StackAfterStart[0]);
        Assert.Equal(TestScene.StartMenu.GetComponent<Canvas>(), TestScene.StackAfterStart[1]);

        Assert.Equal(1000, player.bank.Cash);
        Assert.Equal(3, player.bank.AvailableLoans.Count);

        // Resetting the stack drops the logo and leaves the start menu alone on it.
        StartCanvas.ResetCanvasStack();
        Assert.Equal(new[] { TestScene.StartMenu.GetComponent<Canvas>() }, TestScene.Stack());
    }
}
