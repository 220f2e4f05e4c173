/*
 * Tests the tutorial button and the shared context panel in a test scene. The fixture starts the
 * scene, pushes the main screen and wires a TutorialButton to the panel. It then opens a
 * ProvinceZoomTutorial screen on top and steps the loop once. Each test drives clicks, key presses
 * and timed frames through TestScene and EngineLoop, then checks the panel's text, which canvas is
 * on top and the button's state. TutorialManager keeps the seen tutorial keys, and they round-trip
 * through the profile's save file. Dispose destroys the objects and steps a frame, since Unity
 * finishes a Destroy only at the end of a frame.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : IDisposable
{
    TutorialContextPanel panel;
    TutorialButton button;
    ProvinceZoomTutorial screen;

    public TutorialTests()
    {
        TestScene.Start();
        panel = TestScene.UI.tutorialContextPanel;
        // The main screen is the base canvas, which the Escape check expects to be on top again.
        CanvasStack.Push(TestScene.MainScreen, true);
        button = TestScene.Make<TutorialButton>();
        button.panel = panel;
        // The Button component is pointed at buttonImage, the image whose colour the blink check
        // reads.
        button.GetComponent<Button>().image = button.buttonImage;
        button.On();
        // A screen with a tutorial comes on top: the province zoom of the map.
        screen = TestScene.Make<ProvinceZoomTutorial>().On();
        // One step lets the button react to the tutorial screen now on top.
        EngineLoop.Step();
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(screen.gameObject);
        UnityEngine.Object.Destroy(button.gameObject);
        EngineLoop.Step();
    }

    [Fact]
    public void TheButtonBlinksUntilItsTutorialIsPagedThroughAndClosed()
    {
        Assert.True(button.gameObject.activeSelf);
        Assert.True(button.Icon.activeSelf);
        Color before = button.buttonImage.color;
        // Ten steps of 0.1 seconds, one second in all, give the blink time to change the colour.
        EngineLoop.Run(10, 0.1f);
        Assert.NotEqual(before, button.buttonImage.color);

        TestScene.Click(button.button);
        // Opening the panel pushes its canvas to the top of the stack.
        Assert.Equal(panel.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("TOWNS OF A PROVINCE", panel.Title.text);
        Assert.Equal("These are the towns of this province. Pick one to see its venues.", panel.Content.text);
        Assert.True(panel.MoreButton.gameObject.activeSelf);
        Assert.False(button.Icon.activeSelf);
        // Opening stops the blink and leaves the image fully opaque.
        Assert.Equal(1f, button.buttonImage.color.a);
        // This tutorial has two pages, so More leads to the last page, where it is hidden.
        TestScene.Click(panel.MoreButton);
        Assert.Equal("Use the back button to return to the whole map.", panel.Content.text);
        Assert.False(panel.MoreButton.gameObject.activeSelf);
        TestScene.Click(panel.ExitButton);
        Assert.False(panel.gameObject.activeSelf);

        // The button toggles the panel; Escape closes it too. Once seen, the button stops blinking.
        TestScene.Click(button.button);
        // Reopening starts again at the first page.
        Assert.Equal("These are the towns of this province. Pick one to see its venues.", panel.Content.text);
        TestScene.Click(button.button);
        Assert.False(panel.gameObject.activeSelf);
        TestScene.Click(button.button);
        TestScene.Press(KeyCode.Escape);
        Assert.False(panel.gameObject.activeSelf);
        // After Escape the main screen is on top, so the panel's canvas was popped.
        Assert.Equal(TestScene.MainScreen, TestScene.Top);
        // Turning the screen off and on announces it again, and the button shows it as already
        // seen.
        screen.gameObject.SetActive(false);
        screen.gameObject.SetActive(true);
        Assert.True(button.gameObject.activeSelf);
        Assert.False(button.Icon.activeSelf);
        Assert.False(button.Blink);
    }

    [Fact]
    public void TheButtonFollowsTheScreenOnTop()
    {
        FlyoutPanel noTutorial = TestScene.Make<FlyoutPanel>();
        TutorialManager.Push(noTutorial);
        // A screen without a tutorial on top hides the button, and removing it brings the button
        // back.
        Assert.False(button.gameObject.activeSelf);
        TutorialManager.Remove(noTutorial);
        Assert.True(button.gameObject.activeSelf);
        // A destroyed button follows the list no more.
        UnityEngine.Object.Destroy(button.gameObject);
        EngineLoop.Step();
        TutorialManager.Push(noTutorial);
        Assert.True(button.gameObject.activeSelf);
        TutorialManager.Remove(noTutorial);
        UnityEngine.Object.Destroy(noTutorial.gameObject);
    }

    [Fact]
    public void EachScreenWithTutorialContentHasPagesOfText()
    {
        // Keyed by the names the scene gives those screens.
        foreach (string name in new[] { "SubScreenContainer_Bank", "AvailableLoans", "AdvertisingAgencyMainPanel", "BuyAdvertisingPanel", "GearStore",
            "LogBook", "MerchStore", "Negotiation", "SubScreenContainer_Studio", "TourPlanning", "VenueSearch" })
        {
            panel.Show(new TeachableMoment(name));
            // A title equal to the upper-cased key would mean no text was found for that screen,
            // and each screen must have more than one page.
            Assert.NotEqual((name + "TutTitle").ToUpper(), panel.Title.text);
            Assert.True(panel.MoreButton.gameObject.activeSelf);
        }
        TestScene.Click(panel.ExitButton);
    }

    [Fact]
    public void ATeachableMomentShowsOnceAndSeenKeysAreSaved()
    {
        new TeachableMoment("Teachable_Budgeting").Show();
        Assert.Equal(panel.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("BUDGETING", panel.Title.text);
        // A single page: no More button.
        Assert.False(panel.MoreButton.gameObject.activeSelf);
        // The stack depth shows that the second tutorial pushes no new canvas.
        int depth = TestScene.Stack().Count;
        // Another tutorial while open replaces the text on the same canvas.
        new TeachableMoment("Teachable_EmptyShow").Show();
        Assert.Equal(depth, TestScene.Stack().Count);
        Assert.Equal("AN EMPTY SHOW", panel.Title.text);
        Assert.True(panel.MoreButton.gameObject.activeSelf);
        TestScene.Click(panel.ExitButton);

        // Budgeting was already seen, so showing it again opens nothing.
        new TeachableMoment("Teachable_Budgeting").Show();
        Assert.False(panel.gameObject.activeSelf);
        Assert.True(TutorialManager.HasSeen("Teachable_EmptyShow"));

        // Saved with the profile and read back on Continue.
        ProfileManager.Save();
        string save = Path.Combine(TestScene.DataPath, "save.json");
        string saved = File.ReadAllText(save);
        // The reset clears the seen keys, and the saved text is written back so that Load reads
        // the profile exactly as saved.
        ProfileManager.ResetProfileData();
        Assert.False(TutorialManager.HasSeen("Teachable_Budgeting"));
        File.WriteAllText(save, saved);
        ProfileManager.Load();
        Assert.True(TutorialManager.HasSeen("Teachable_Budgeting"));
        Assert.True(TutorialManager.HasSeen("Teachable_EmptyShow"));
        // The province zoom tutorial was never opened in this test, so it stays unseen after
        // loading.
        Assert.False(TutorialManager.HasSeen(screen));
    }
}
