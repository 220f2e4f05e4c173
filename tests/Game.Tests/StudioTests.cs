/*
 * Drives the recording studio end to end as a player would. The scene object builds the studio
 * flyout, its main and song-select panels and a working rhythm game, wires them to one another,
 * and destroys everything it built when disposed. Tests open the flyout, click through the panels,
 * and play takes through Play, which presses number keys on the beat while stepping the engine one
 * frame at a time. Recording costs 5000 and raises the home town's hype for eight weeks by the
 * take's rating, while practising is free and records no history. Each test starts a fresh game
 * first, then creates the scene in a using declaration so the built objects are torn down even
 * when an assertion fails.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The studio's flyout with its two panels, the rhythm game view and its results, as the main scene holds them.</summary>
class StudioScene : IDisposable
{
    public LocationFlyout Flyout;
    public RecordingStudioMainPanel Main;
    public RecordingStudioSongSelectPanel Select;
    public RhythmGameView View;
    public MiniGameTimedEventManager Game;
    /// <summary>
    /// Root objects of everything the constructor creates, destroyed in Dispose; children go with
    /// their roots.
    /// </summary>
    readonly List<GameObject> built = new List<GameObject>();

    /// <summary>
    /// Each part is switched on with On() only after the fields set on it above, so new assignments
    /// belong ahead of the matching On() call: the score panel gets its manager first, and the game
    /// comes on after its score panel and accuracy display.
    /// </summary>
    public StudioScene()
    {
        Flyout = TestScene.Make<LocationFlyout>("Studio Flyout");
        Main = TestScene.Make<RecordingStudioMainPanel>("SubScreenContainer_Studio", Flyout.transform);
        Select = TestScene.Make<RecordingStudioSongSelectPanel>("SongSelect", Flyout.transform);
        // The flyout opens on the main panel; both panels share the one flyout, and the main panel
        // hands off to the song list.
        Flyout.FirstPanel = Main;
        Main.flyoutBase = Select.flyoutBase = Flyout;
        Main.SongSelectionPanel = Select;
        // Starts empty; the rows the tests read through Row are made from the row prefab set
        // below.
        Select.SongInfos = new List<SongSelectInformationButton>();
        Select.InfoPanelPrefab = TestScene.Prefab<SongSelectInformationButton>("SongRow").gameObject;

        // The game view lives on its own canvas, which Play expects to find on top of the stack.
        View = TestScene.NewCanvas("RhythmGame").gameObject.AddComponent<RhythmGameView>();
        TestScene.Wire(View);
        Game = TestScene.Make<MiniGameTimedEventManager>("Game", View.transform);
        Game.Prefab = TapEventPrefab();
        Game.ScorePanel = TestScene.Make<ScorePanel>("Score", Game.transform);
        Game.ScorePanel.Manager = Game;
        Game.ScorePanel.On();
        Game.BeatAccuracyDisplay = TestScene.Make<BeatAccuracyDisplay>("Flair", Game.transform);
        // One flair prefab with an Animation component serves all four accuracy results: perfect,
        // good, bad and miss.
        BeatAccuracyFlair flair = TestScene.Prefab<BeatAccuracyFlair>();
        flair.gameObject.AddComponent<Animation>();
        Game.BeatAccuracyDisplay.perfectResultPrefab = Game.BeatAccuracyDisplay.goodResultPrefab = flair;
        Game.BeatAccuracyDisplay.badResultPrefab = Game.BeatAccuracyDisplay.missResultPrefab = flair;
        Game.BeatAccuracyDisplay.On();
        Game.On();
        View.rhythmGame = Game;
        View.resultsPanel = TestScene.Make<RhythmGameResultsPanel>("Results");
        View.resultsPanel.filledStars = Stars(View.resultsPanel.transform);
        View.resultsPanel.unfilledStars = Stars(View.resultsPanel.transform);
        Select.rhythmGameView = View;
        // The results panel has no parent here, so it and the prefab objects are listed separately
        // from the flyout and the view.
        built.AddRange(new[] { Flyout.gameObject, View.gameObject, View.resultsPanel.gameObject, Select.InfoPanelPrefab, Game.Prefab, flair.gameObject });
    }

    /// <summary>
    /// Five star images under the given parent; the results panel gets one such array for filled
    /// stars and one for unfilled.
    /// </summary>
    static Image[] Stars(Transform parent)
    {
        return Enumerable.Range(0, 5).Select(i => TestScene.Make<Image>("star", parent)).ToArray();
    }

    /// <summary>
    /// Builds the tap-event object set as the game's prefab: a button child whose MiniGameButton
    /// uses the same Image as its Button, and a timing-ring child whose two curves point at one
    /// empty AnimationCurve.
    /// </summary>
    GameObject TapEventPrefab()
    {
        MiniGameTapEvent tap = TestScene.Prefab<MiniGameTapEvent>("TapEvent");
        GameObject button = new GameObject("button");
        button.transform.SetParent(tap.transform, false);
        button.AddComponent<Image>();
        button.AddComponent<Button>();
        tap.button = button.AddComponent<MiniGameButton>();
        tap.button.Image = button.GetComponent<Image>();
        GameObject ring = new GameObject("ring");
        ring.transform.SetParent(tap.transform, false);
        ring.AddComponent<Image>();
        tap.timingRing = ring.AddComponent<MiniGameTapEventTimingRing>();
        tap.timingRing.durationBasedCurve = tap.timingRing.epsilonBasedCurve = new AnimationCurve();
        return tap.gameObject;
    }

    public Canvas Canvas { get { return Flyout.GetComponent<Canvas>(); } }

    /// <summary>
    /// Steps one frame after the push, before the test reads the flyout's labels.
    /// </summary>
    public void Open()
    {
        CanvasStack.Push(Canvas);
        EngineLoop.Step();
    }

    /// <summary>
    /// Row i of the song list as the panel filled it; the list indexer throws when fewer rows
    /// exist.
    /// </summary>
    public SongSelectInformationButton Row(int i)
    {
        return Select.SongInfos[i];
    }

    /// <summary>Plays the take on the number keys, hitting the first <paramref name="hits"/> events on the beat, then closes the results with Escape.</summary>
    public RhythmGameSummary Play(int hits)
    {
        // A song must already have been confirmed, so the game view is on top when Play starts.
        Assert.Equal(View.canvas, TestScene.Top);
        // Sorted by action time so the hits go out in the order the events fall due.
        List<MiniGameTimedEvent> events = Game.SongToPlay.SongEvents.OrderBy(e => e.ActionTime).ToList();
        const float dt = 0.02f;
        // Steps 0.02 s frames until the game view leaves the top of the stack, capped at 2000
        // frames (40 s of song time) so a stuck game ends the loop and fails the assertion after
        // it.
        for (int frame = 0, next = 0; TestScene.Top == View.canvas && frame < 2000; frame++)
        {
            // Presses an event's key in the frame whose step reaches its action time; with hits =
            // 3 only the first three events are pressed and the rest pass unhit. hits must not
            // exceed the number of events.
            if (next < hits && Game.SongTime + dt >= events[next].ActionTime)
            {
                // PatternIndex 0 maps to key "1", 1 to "2", and so on.
                Input.PressKey((events[next++].PatternIndex + 1).ToString());
            }
            EngineLoop.Step(dt);
        }
        Assert.Equal(View.resultsPanel.canvas, TestScene.Top);
        // The summary is read before Escape closes the results panel.
        RhythmGameSummary summary = Game.rhythmGameSummary;
        TestScene.Press(KeyCode.Escape);
        return summary;
    }

    /// <summary>
    /// Resets the test scene, destroys the built roots, then steps one frame, because Unity carries
    /// out Destroy only at the end of the frame.
    /// </summary>
    public void Dispose()
    {
        TestScene.Fresh();
        built.ForEach(UnityEngine.Object.Destroy);
        EngineLoop.Step();
    }
}

public class StudioTests
{
    /// <summary>
    /// Makes the first town on the map the home town with a known 1000 fans, which the hype
    /// assertions build on.
    /// </summary>
    static Town FanTown()
    {
        Town town = Player.Instance.map.GameMap[0];
        Player.Instance.map.SetupAsHomeTown(town);
        town.Fans = 1000;
        return town;
    }

    /// <summary>
    /// Advances the calendar one week per pass with an empty callback.
    /// </summary>
    static void Weeks(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Calendar.AdvanceTime(() => { });
            // The payroll notice at a month's start holds the week until it is closed.
            while (TestScene.Top == TestScene.UI.infoPanel.GetComponent<Canvas>())
            {
                TestScene.Click(TestScene.UI.infoPanel.okButton);
            }
        }
    }

    [Fact]
    public void RecordingAFiveStarSingleChargesTheFeeAndRaisesHype()
    {
        TestScene.Start();
        using StudioScene s = new StudioScene();
        // Starting cash 1000 plus 9000 gives 10000; the 5000 recording fee then leaves the 5000
        // asserted below.
        Player.Instance.bank.TryAdjustBalance(9000, BalanceChange.ChangeCause.Cheating);
        Town town = FanTown();

        s.Open();
        Assert.Equal("Practise for free, or record a single to build hype.", s.Flyout.DialogueText.text);
        Assert.Equal("Record New Single", s.Flyout.Action2Label.text);
        TestScene.Click(s.Flyout.Action2Button);
        Assert.True(s.Select.gameObject.activeSelf);
        TestScene.Click(s.Row(0).Toggle);
        TestScene.Click(s.Row(0).Confirm);
        Assert.Equal(5000, Player.Instance.bank.Cash);
        Assert.Equal("The Maple Static - Night Drive", s.View.songLabel.text);

        // Seventeen hits on the beat give a rating of 1, a five-star take, which also lands in the
        // studio's history.
        RhythmGameSummary take = s.Play(17);
        Assert.Equal(1f, take.PerformanceRating);
        Assert.Equal(new List<float> { 1f }, Player.Instance.studio.PerformanceHistory);
        // Hype is the fans' hype times one plus the rating, floored; with rating 1 that is twice
        // the fans' hype.
        Assert.Equal(Mathf.FloorToInt(2 * town.HypeFromFans()), town.GetHype());
        // The five-star single unlocks its achievement, whose panel covers the studio until
        // confirmed; only then does the studio's praise show.
        Assert.True(Player.Instance.achievementHandler.isKeyUnlocked("rs"));
        Assert.Equal(TestScene.UI.achievementPanel.canvas, TestScene.Top);
        Assert.Equal("Recorded a 5 star single – Chart Topper", TestScene.UI.achievementPanel.messageLabel.text);
        TestScene.Click(TestScene.UI.achievementPanel.buttonConfirm);
        Assert.Equal(s.Canvas, TestScene.Top);
        Assert.Equal("Great take! People will talk about this one.", s.Flyout.DialogueText.text);
    }

    [Fact]
    public void SongListShowsARowPerSongWithTheFeeOnlyWhenRecording()
    {
        TestScene.Start();
        using StudioScene s = new StudioScene();
        // The band name is spliced into the song list's greeting.
        Player.Instance.BandName = "Loons";
        s.Open();
        Assert.Equal("Practice Songs", s.Flyout.Action1Label.text);
        TestScene.Click(s.Flyout.Action1Button);
        Assert.False(s.Main.gameObject.activeSelf);
        Assert.Equal("The band Loons is warmed up. Pick a song.", s.Flyout.DialogueText.text);
        Assert.Equal(2, s.Select.SongInfos.Count);
        Assert.Equal(new[] { "Night Drive", "Long Way North" }, s.Select.SongInfos.Select(r => r.TitleText.text));
        Assert.Equal("Juniper Road", s.Row(1).ArtistText.text);
        // Practising shows no fee on the rows.
        Assert.False(s.Row(0).CostText.gameObject.activeSelf);

        // One row's info at a time; its back button folds it.
        TestScene.Click(s.Row(0).Toggle);
        TestScene.Click(s.Row(1).Toggle);
        Assert.False(s.Row(0).InfoPanel.activeSelf);
        Assert.True(s.Row(1).InfoPanel.activeSelf);
        TestScene.Click(s.Row(1).Back);
        Assert.False(s.Row(1).InfoPanel.activeSelf);

        TestScene.Click(s.Select.BackButton);
        Assert.True(s.Main.gameObject.activeSelf);
        Assert.Equal("The studio is ready when you are.", s.Flyout.DialogueText.text);
        TestScene.Click(s.Flyout.Action2Button);
        Assert.Equal("The band Loons is back. Pick a song.", s.Flyout.DialogueText.text);
        // Recording shows the fee with a thousands separator and no cents.
        Assert.True(s.Row(1).CostText.gameObject.activeSelf);
        Assert.Equal("Cost: $5,000", s.Row(1).CostText.text);

        // Two presses of the flyout's back button take the flyout off the stack and hide it.
        TestScene.Click(s.Flyout.BackButton);
        TestScene.Click(s.Flyout.BackButton);
        Assert.NotEqual(s.Canvas, TestScene.Top);
        Assert.False(s.Flyout.gameObject.activeSelf);
    }

    [Fact]
    public void RecordingWithoutTheFeeIsRefused()
    {
        TestScene.Start();
        using StudioScene s = new StudioScene();
        s.Open();
        TestScene.Click(s.Flyout.Action2Button);
        // Cash is still the starting 1000, below the 5000 fee.
        TestScene.Click(s.Row(0).Confirm);
        // The first time, the consultant's lesson on loans; then the bank's notice.
        Assert.Equal(TestScene.UI.tutorialContextPanel.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("SHORT ON CASH", TestScene.UI.tutorialContextPanel.Title.text);
        TestScene.Click(TestScene.UI.tutorialContextPanel.ExitButton);
        TestScene.Click(s.Row(0).Confirm);
        Assert.Equal(TestScene.UI.infoPanel.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("You need $5,000.00 for that. The bank may lend it to you.", TestScene.UI.infoPanel.messageLabel.text);
        TestScene.Click(TestScene.UI.infoPanel.okButton);

        // Nothing was charged or recorded, and the player stays on the song list instead of
        // entering the game.
        Assert.Equal(1000, Player.Instance.bank.Cash);
        Assert.Equal(s.Canvas, TestScene.Top);
        Assert.True(s.Select.gameObject.activeSelf);
        Assert.False(s.View.gameObject.activeSelf);
        Assert.Empty(Player.Instance.studio.PerformanceHistory);
    }

    [Fact]
    public void PractisingIsFreeAndUnlocksItsAchievementOnce()
    {
        TestScene.Start();
        using StudioScene s = new StudioScene();
        s.Open();
        TestScene.Click(s.Flyout.Action1Button);
        TestScene.Click(s.Row(0).Confirm);
        // The panel closes back to the studio's first panel under the game.
        Assert.True(s.Main.gameObject.activeSelf);
        Assert.False(s.Select.gameObject.activeSelf);
        Assert.False(TestScene.TopBar.gameObject.activeSelf);

        // Five hits rate between 0.5 and 0.8, above half, so the take is praised and the practice
        // achievement unlocks.
        RhythmGameSummary take = s.Play(5);
        Assert.InRange(take.PerformanceRating, 0.5f, 0.8f);
        Assert.Equal("Practice a song", TestScene.UI.achievementPanel.messageLabel.text);
        TestScene.Click(TestScene.UI.achievementPanel.buttonConfirm);
        Assert.Equal("Great take! People will talk about this one.", s.Flyout.DialogueText.text);
        // Practice costs nothing and adds no history.
        Assert.Equal(1000, Player.Instance.bank.Cash);
        Assert.Empty(Player.Instance.studio.PerformanceHistory);

        TestScene.Click(s.Flyout.Action1Button);
        TestScene.Click(s.Row(1).Confirm);
        Assert.Equal("Juniper Road - Long Way North", s.View.songLabel.text);
        // No hits at all rate 0 and draw the rough-take line.
        Assert.Equal(0f, s.Play(0).PerformanceRating);
        Assert.Equal(s.Canvas, TestScene.Top);
        Assert.Equal("That take was rough. Practise and try again.", s.Flyout.DialogueText.text);
    }

    [Fact]
    public void ASinglesHypeLastsEightWeeksAndOnlyGoodTakesPraised()
    {
        TestScene.Start();
        using StudioScene s = new StudioScene();
        // 21000 cash makes the 5000 fee affordable.
        Player.Instance.bank.TryAdjustBalance(20000, BalanceChange.ChangeCause.Cheating);
        Town town = FanTown();
        float fanHype = town.HypeFromFans();
        s.Open();
        TestScene.Click(s.Flyout.Action2Button);
        TestScene.Click(s.Row(0).Confirm);
        // Three hits rate between 0.1 and 0.5, a rough take: no achievement, yet hype still rises
        // by the rating, e.g. rating 0.2 on fan hype 100 gives floor(100 × 1.2) = 120.
        RhythmGameSummary take = s.Play(3);
        Assert.InRange(take.PerformanceRating, 0.1f, 0.5f);
        Assert.Equal(s.Canvas, TestScene.Top);
        Assert.Equal("That take was rough. Practise and try again.", s.Flyout.DialogueText.text);
        Assert.False(Player.Instance.achievementHandler.isKeyUnlocked("5starsingle"));
        Assert.Equal(Mathf.FloorToInt(fanHype * (1 + take.PerformanceRating)), town.GetHype());

        // The raised hype holds through eight weeks and falls back to the fans' hype alone in the
        // ninth.
        Weeks(8);
        Assert.Equal(Mathf.FloorToInt(fanHype * (1 + take.PerformanceRating)), town.GetHype());
        Weeks(1);
        Assert.Equal(Mathf.FloorToInt(fanHype), town.GetHype());

        // The edges: exactly half is a bad take, exactly 80% is not five stars.
        s.Select.ThisContext = RecordingStudioSongSelectPanel.SelectionContext.record;
        // PostSongAction in the record context also adds the take to the history, while
        // DoPostSongDialogue below only sets the line; hence two entries at the end.
        s.Select.PostSongAction(new RhythmGameSummary { PerformanceRating = 0.8f });
        Assert.False(Player.Instance.achievementHandler.isKeyUnlocked("5starsingle"));
        Assert.Equal("Great take! People will talk about this one.", s.Flyout.DialogueText.text);
        s.Select.DoPostSongDialogue(new RhythmGameSummary { PerformanceRating = 0.5f });
        Assert.Equal("That take was rough. Practise and try again.", s.Flyout.DialogueText.text);
        Assert.Equal(2, Player.Instance.studio.PerformanceHistory.Count);
    }
}
