/*
 * Builds the gig's UI once as shared static parts and drives the rhythm game through them frame by
 * frame. It checks the play prompt, when taps spawn, how they are judged and scored, pause and
 * quit, the cheat, and the summary handed back to a tour or caller. GigScene.Open must run first
 * in every test: it starts the test scene, builds the parts on first use only, clears taps left
 * under the game's panel and registers the parts with UIManager. The helpers then step the engine
 * loop in fixed Dt frames. RunUntil advances song time, Key presses a pattern's number key so it
 * lands in the frame that reaches the target time, and Finish steps until the game's canvas leaves
 * the top. All tests share these parts, so whatever one test leaves on the view carries into the
 * next.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The gig's scene parts, built once: the play-gig prompt, the rhythm game (with its score panel,
/// flair, countdown, background, cheat button and results), the gig results panel with the fan
/// feed, and the game-end screen.
/// </summary>
static class GigScene
{
    /// <summary>
    /// Fixed frame length in seconds for every frame the helpers step. Key relies on it: it runs to
    /// one Dt before the target and then steps exactly one more Dt with the key held.
    /// </summary>
    public const float Dt = 0.05f;
    /// <summary>
    /// Static for the whole run. View also serves as Build's built-once flag, so none of these are
    /// rebuilt between tests.
    /// </summary>
    public static RhythmGameView View;
    public static MiniGameTimedEventManager Game;
    public static MiniGameReadyCountdown Countdown;
    public static Button Cheat;
    public static PlayGigPanel Prompt;
    public static GigResultPanel Results;
    public static FakeSocialMediaFeed Feed;
    public static GameEndScreen End;
    public static Button Continue, Exit;

    /// <summary>
    /// Gives T its own fresh canvas and lets TestScene.Wire fill its references. It is used for the
    /// parts the tests compare with the top canvas: the view, the prompt and the end screen.
    /// </summary>
    static T OnCanvas<T>(string name) where T : Component
    {
        T component = TestScene.NewCanvas(name).gameObject.AddComponent<T>();
        TestScene.Wire(component);
        return component;
    }

    /// <summary>
    /// The accuracy display instantiates these prefabs as children named like "Perfect(Clone)".
    /// Flairs lists those names.
    /// </summary>
    static BeatAccuracyFlair Flair(string name)
    {
        BeatAccuracyFlair flair = TestScene.Prefab<BeatAccuracyFlair>(name);
        flair.gameObject.AddComponent<Animation>();
        return flair;
    }

    /// <summary>
    /// Makes go clickable with an Image and a Button whose click runs action, so TestScene.Click
    /// can press it.
    /// </summary>
    static Button ButtonOn(GameObject go, UnityEngine.Events.UnityAction action)
    {
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(action);
        return button;
    }

    static void Build()
    {
        // Later Opens reuse the objects built here. That is why Open must clear taps a quit game
        // left behind.
        if (View != null)
        {
            return;
        }
        // The prefab the manager instantiates once per song event. Its number button, timing ring
        // and tap effect are made here as children of the prefab.
        MiniGameTapEvent tap = TestScene.Prefab<MiniGameTapEvent>("TapEvent");
        tap.button = TestScene.Make<MiniGameButton>("Button", tap.transform);
        tap.button.gameObject.AddComponent<Button>();
        tap.button.Image = tap.button.gameObject.AddComponent<Image>();
        tap.timingRing = TestScene.Make<MiniGameTapEventTimingRing>("Ring", tap.transform);
        tap.timingRing.gameObject.AddComponent<Image>();
        // Both ring curves are the same straight line, from 1 at time -1 down to 0 at time 1.
        tap.timingRing.durationBasedCurve = tap.timingRing.epsilonBasedCurve = new AnimationCurve(new Keyframe(-1, 1), new Keyframe(1, 0));
        tap.onTapEffect = Flair("TapEffect").gameObject;
        tap.button.On();
        tap.timingRing.On();

        View = OnCanvas<RhythmGameView>("Rhythm Game");
        Game = TestScene.Make<MiniGameTimedEventManager>("Game", View.transform);
        Game.Prefab = tap.gameObject;
        Game.ScorePanel = TestScene.Make<ScorePanel>("Score", Game.transform);
        Game.ScorePanel.Manager = Game;
        Game.BeatAccuracyDisplay = TestScene.Make<BeatAccuracyDisplay>("Flair", Game.transform);
        Game.BeatAccuracyDisplay.perfectResultPrefab = Flair("Perfect");
        Game.BeatAccuracyDisplay.goodResultPrefab = Flair("Good");
        Game.BeatAccuracyDisplay.badResultPrefab = Flair("Bad");
        Game.BeatAccuracyDisplay.missResultPrefab = Flair("Miss");
        Countdown = TestScene.Make<MiniGameReadyCountdown>("Countdown", Game.transform);
        Countdown.manager = Game;
        RhythmGameBackground background = TestScene.Make<RhythmGameBackground>("Background", Game.transform);
        background.manager = Game;
        // The background gets one frame per available song, taken from that song's samples image.
        background.GoodFrames = AvailableSongs.Instance.Songs.Select(s => s.SamplesImage).ToList();
        background.Colors = new List<Color> { Color.white, Color.black };
        Cheats cheats = TestScene.Make<Cheats>("Cheats", View.transform);
        cheats.manager = Game;
        Cheat = ButtonOn(cheats.gameObject, cheats.CheatFinalizeGame);
        // Game comes last in this list, so it is switched on after every child part is active.
        new Component[] { Game.ScorePanel, Game.BeatAccuracyDisplay, Countdown, background, cheats, Game }.ToList().ForEach(c => c.gameObject.SetActive(true));
        View.rhythmGame = Game;
        View.resultsPanel = TestScene.Make<RhythmGameResultsPanel>("Rhythm Results");
        // Five filled and five unfilled stars. The rating check reads the fills of the fourth and
        // fifth.
        View.resultsPanel.filledStars = Enumerable.Range(0, 5).Select(i => TestScene.Make<Image>("Star", View.resultsPanel.transform).On()).ToArray();
        View.resultsPanel.unfilledStars = Enumerable.Range(0, 5).Select(i => TestScene.Make<Image>("Slot", View.resultsPanel.transform).On()).ToArray();

        Prompt = OnCanvas<PlayGigPanel>("Play Gig");
        Results = TestScene.Make<GigResultPanel>("Gig Results");
        Results.tourPlanner = TestScene.Make<TourPlanningScreen>("TourPlanning");
        // The same feed object is both the results panel's feed and the static Feed.
        Feed = Results.SocialMediaFeed = TestScene.Make<FakeSocialMediaFeed>("Fan Feed");
        Feed.PostPrefab = TestScene.Prefab<Text>("Post");
        Feed.socialMediaData = TestScene.Make<FakeSocialMediaData>("Quotes", Feed.transform).On();

        End = OnCanvas<GameEndScreen>("Game End");
        Continue = ButtonOn(End.ContinueButton, End.OnContinueButton);
        Exit = ButtonOn(End.ExitButton, End.OnExitButton);
    }

    /// <summary>A fresh game with its home town and the main screen shown, the gig parts in UIManager.</summary>
    public static void Open(string homeTown = "Toronto")
    {
        TestScene.Start();
        // Build does nothing after the first call. The steps below therefore run on every Open
        // against the same objects.
        Build();
        // Taps of a game quit mid-song stay under the panel.
        foreach (Transform t in Game.Panel.transform)
        {
            Object.Destroy(t.gameObject);
        }
        // Registered again on every Open, because the tests reach these parts through
        // UIManager.Instance and TestScene.UI.
        TestScene.UI.rhythmGameView = View;
        TestScene.UI.playGigPanel = Prompt;
        TestScene.UI.gigResultPanel = Results;
        TestScene.UI.gameEndScreen = End;
        Player.Instance.map.SetupAsHomeTown(TestScene.Town(homeTown));
        TestScene.TopBar.gameObject.SetActive(true);
        // The main screen sits under whatever the test opens, so leaving the rhythm results lands
        // on it.
        CanvasStack.Push(TestScene.MainScreen, false);
        EngineLoop.Step();
    }

    /// <summary>A venue as tour planning books it; a payout makes it a flat-payout venue.</summary>
    public static Venue Venue(string town, int capacity, float bandGate, float venueGate, float cost = 0, float payout = 0, float merchCut = 0.25f)
    {
        // Always the first venue type, which the prompt shows as "Bar".
        VenueType type = VenueTypes.Instance.Types[0];
        // flatPayout is set only when payout is positive, so the default 0 leaves it off.
        return new Venue { Name = type.Name, town = TestScene.Town(town), type = type, capacity = capacity, bandGate = bandGate, venueGate = venueGate,
            cost = cost, flatPayout = payout > 0, payout = payout, merchCut = merchCut };
    }

    public static Tour StartTour(params Venue[] venues)
    {
        Tour tour = new Tour();
        // Venues are added in argument order, which is the show order the prompt counts ("Show 1
        // of 2").
        venues.ToList().ForEach(tour.AddVenue);
        tour.StartTour();
        // One frame after StartTour is enough for the first gig's prompt to be on top.
        EngineLoop.Step();
        return tour;
    }

    /// <summary>From the prompt (or a one-gig tour's game): the cheat ends the song, Escape leaves its results.</summary>
    public static GigResult CheatGig(Tour tour)
    {
        // Play is clicked only when the prompt is on top. Otherwise the game must already be
        // showing, as the next assert demands.
        if (TestScene.Top == Prompt.GetComponent<Canvas>())
        {
            TestScene.Click(Prompt.PlayButton);
        }
        Assert.Equal(View.canvas, TestScene.Top);
        // The cheat ends the song straight onto the rhythm results. Escape then hands the summary
        // on, and the extra step lets the gig results panel come up.
        TestScene.Click(Cheat);
        TestScene.Press(KeyCode.Escape);
        EngineLoop.Step();
        Assert.Equal(Results.canvas, TestScene.Top);
        return tour.LastGigResult;
    }

    public static List<string> ConfirmAchievements()
    {
        // Records the message on each achievement panel and confirms it, for as long as the panel
        // stays on top. It returns an empty list when the panel isn't on top to begin with. The
        // loop has no cap, so each confirm must take that message off the top.
        AchievementPanel panel = TestScene.UI.achievementPanel;
        List<string> shown = new List<string>();
        while (TestScene.Top == panel.canvas)
        {
            shown.Add(panel.messageLabel.text);
            TestScene.Click(panel.buttonConfirm);
        }
        return shown;
    }

    public static List<MiniGameTimedEvent> Events
    {
        // Re-sorted by ActionTime on every read from the game's current song, so it is valid only
        // after a song has been shown.
        get { return Game.SongToPlay.SongEvents.OrderBy(e => e.ActionTime).ToList(); }
    }

    public static void RunUntil(float songTime)
    {
        // Steps until song time is within 0.001 s of songTime, so float drift cannot add a frame.
        // It returns at once if that time is already reached, and stops after 1000 frames (50 s).
        for (int i = 0; i < 1000 && Game.SongTime < songTime - 0.001f; i++)
        {
            EngineLoop.Step(Dt);
        }
    }

    /// <summary>Presses the event's number key in the frame whose song time is its beat plus the offset.</summary>
    public static void Key(MiniGameTimedEvent e, float offset = 0f)
    {
        // For a beat at 4 s with no offset, this runs to 3.95 s, then the pressed frame brings
        // song time to 4.00 s. PatternIndex is zero-based, so index 0 answers the key "1".
        RunUntil(e.ActionTime + offset - Dt);
        Input.PressKey((e.PatternIndex + 1).ToString());
        EngineLoop.Step(Dt);
    }

    /// <summary>Runs frames until the song ends and the game's canvas leaves the top.</summary>
    public static void Finish()
    {
        // Stops as soon as any other canvas takes the top, whether the results or a pause
        // question. The cap is 1000 frames.
        for (int i = 0; i < 1000 && TestScene.Top == View.canvas; i++)
        {
            EngineLoop.Step(Dt);
        }
    }

    public static MiniGameTapEvent Tap(MiniGameTimedEvent e)
    {
        // Searches only the panel's children. It returns null before the tap spawns and after it
        // is gone, whether hit or missed. It matches on both Id and ActionTime.
        foreach (Transform t in Game.Panel.transform)
        {
            MiniGameTapEvent tap = t.GetComponent<MiniGameTapEvent>();
            if (tap != null && tap.Data.Id == e.Id && tap.Data.ActionTime == e.ActionTime)
            {
                return tap;
            }
        }
        return null;
    }

    public static List<string> Flairs()
    {
        List<string> names = new List<string>();
        // Direct children of the display, by object name, such as "Perfect(Clone)".
        foreach (Transform t in Game.BeatAccuracyDisplay.transform)
        {
            names.Add(t.name);
        }
        return names;
    }
}

public class RhythmGameTests
{
    static RhythmGameResultsPanel ResultsPanel { get { return GigScene.View.resultsPanel; } }

    [Fact]
    public void ThePromptsPlayStartsTheToursSongAndItsResultsHandTheSummaryOn()
    {
        GigScene.Open();
        // Two venues, so the prompt counts the first show as "Show 1 of 2".
        Tour tour = GigScene.StartTour(GigScene.Venue("Ottawa", 100, 8, 2), GigScene.Venue("Montreal", 100, 8, 2));
        Assert.Equal(GigScene.Prompt.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("Bar", GigScene.Prompt.nextGigVenueType.text);
        Assert.Equal("Ottawa, Ontario", GigScene.Prompt.nextGigLocation.text);
        Assert.Equal("Show 1 of 2", GigScene.Prompt.nextGigNumber.text);

        // Play picks a song from the available songs, hides the top bar and puts the game's canvas
        // on top.
        TestScene.Click(GigScene.Prompt.PlayButton);
        SongObject song = GigScene.Game.SongToPlay;
        Assert.Contains(song, AvailableSongs.Instance.Songs);
        Assert.Equal(GigScene.View.canvas, TestScene.Top);
        Assert.Equal(song.Artist + " - " + song.Title, GigScene.View.songLabel.text);
        Assert.False(TestScene.TopBar.gameObject.activeSelf);

        // Every event is keyed on its beat, so all are Perfect. The score equals PerfectScore and
        // accuracy is 100%.
        GigScene.Events.ForEach(e => GigScene.Key(e));
        GigScene.Finish();
        Assert.Equal(ResultsPanel.canvas, TestScene.Top);
        Assert.True(TestScene.TopBar.gameObject.activeSelf);
        Assert.Equal(GigScene.Game.PerfectScore.ToString("#,0"), ResultsPanel.Score.text);
        Assert.Equal("100.00%", ResultsPanel.Accuracy.text);
        Assert.Equal(song.EventCount.ToString(), ResultsPanel.PerfectCount.text);

        // Escape leaves the rhythm results and hands the summary to the tour. A performance of 1
        // is shown with the "{0:P}" format.
        TestScene.Press(KeyCode.Escape);
        Assert.Equal(GigScene.Results.canvas, TestScene.Top);
        Assert.Equal(1f, tour.LastGigResult.performance);
        Assert.Equal(string.Format("{0:P}", 1f), GigScene.Results.PerformanceRatingLabel.text);
    }

    [Fact]
    public void TapsSpawnAtTheirPatternPositionsAndAreJudgedAndScoredByTiming()
    {
        GigScene.Open();
        RhythmGameSummary handed = null;
        SongObject song = AvailableSongs.Instance.Songs[0];
        // Shown directly with a callback that captures the summary. handed stays null until Escape
        // leaves the results.
        UIManager.Instance.rhythmGameView.Show(song, s => handed = s);
        List<MiniGameTimedEvent> e = GigScene.Events;
        MiniGameTimedEventManager game = GigScene.Game;
        Text countdown = GigScene.Countdown.countdownLabel;

        // The first frame shows the "GET READY!" text, and by 1.25 s the countdown reads "3".
        EngineLoop.Step(GigScene.Dt);
        Assert.Equal("GET READY!", countdown.text);
        GigScene.RunUntil(1.25f);
        Assert.Equal("3", countdown.text);
        GigScene.RunUntil(2.95f);
        // The first tap has not spawned at 2.95 s but has by 3.1 s, when the countdown label is
        // also switched off.
        Assert.Null(GigScene.Tap(e[0]));
        GigScene.RunUntil(3.1f);
        Assert.False(countdown.enabled);
        MiniGameTapEvent first = GigScene.Tap(e[0]);
        Assert.Equal("1", first.idText.text);
        // The pattern position (-200, 150) scaled by 1024 by 768 and shifted to the centre:
        // -200/1024 + 0.5 ≈ 0.305 and 150/768 + 0.5 ≈ 0.695.
        Assert.Equal(new Vector2(-200 / 1024f + 0.5f, 150 / 768f + 0.5f), ((RectTransform)first.transform).anchorMin);

        // On the beat: Perfect, 20 points at x1; the streak makes the next tap x2.
        GigScene.Key(e[0]);
        Assert.Equal("20", game.ScorePanel.ScoreText.text);
        Assert.Equal("2x", game.ScorePanel.StreakText.text);
        Assert.Contains("Perfect(Clone)", GigScene.Flairs());
        // Clicked 0.15 s early: Good, 10 points at x2.
        GigScene.RunUntil(e[1].ActionTime - 0.15f);
        // This tap is clicked through its button rather than a key, so both input paths are judged
        // the same way.
        GigScene.Tap(e[1]).button.ButtonComponent.onClick.Invoke();
        Assert.Equal("40", game.ScorePanel.ScoreText.text);
        Assert.Contains("Good(Clone)", GigScene.Flairs());
        EngineLoop.Step(GigScene.Dt);
        // 0.3 s early: Bad, no points and the streak is broken.
        GigScene.Key(e[2], -0.3f);
        Assert.Equal("40", game.ScorePanel.ScoreText.text);
        Assert.Equal("1x", game.ScorePanel.StreakText.text);
        Assert.Contains("Bad(Clone)", GigScene.Flairs());
        // Left alone: missed once its window has passed.
        GigScene.RunUntil(e[3].ActionTime + 0.25f);
        Assert.Null(GigScene.Tap(e[3]));

        // Thirteen on the beat: x1 to x10, then x10 three times: 85 x 20 points. The fifth "line"
        // event wraps to the pattern's first position and answers key 5.
        e.Skip(4).Take(4).ToList().ForEach(x => GigScene.Key(x));
        Assert.Equal("5", GigScene.Tap(e[8]).idText.text);
        // The wrapped position (-360, 0) gives anchorMin x = -360/1024 + 0.5 ≈ 0.148, with y at
        // the centre.
        Assert.Equal(new Vector2(-360 / 1024f + 0.5f, 0.5f), ((RectTransform)GigScene.Tap(e[8]).transform).anchorMin);
        e.Skip(8).ToList().ForEach(x => GigScene.Key(x));
        Assert.Equal("1,740", game.ScorePanel.ScoreText.text);
        GigScene.Finish();

        Assert.Equal(ResultsPanel.canvas, TestScene.Top);
        Assert.Equal("The Maple Static - Night Drive", ResultsPanel.SongName.text);
        Assert.Equal("1,740", ResultsPanel.Score.text);
        Assert.Equal("13", ResultsPanel.LongestStreak.text);
        // Perfect and Good count as hits (15, as handed.Hits shows later), while Bad and Miss do
        // not. 15 of 17 events is 88.24%.
        Assert.Equal("88.24%", ResultsPanel.Accuracy.text);
        // 14 Perfect (1 + 13) plus one each of Good, Bad and Miss makes all 17 events.
        Assert.Equal(new[] { "14", "1", "1", "1" }, new[] { ResultsPanel.PerfectCount.text, ResultsPanel.GoodCount.text, ResultsPanel.BadCount.text, ResultsPanel.MissCount.text });
        // The rating climbs to (ln 1740 / ln 2500)^2 = 0.91 of the perfect 2,500: four and a half stars.
        EngineLoop.Run(50, GigScene.Dt);
        Assert.Equal("91%", ResultsPanel.Rating.text);
        // 0.9095 × 5 stars = 4.55, so stars one to four are full and the fifth fills to about
        // 0.5475. Its unfilled slot shows the rest.
        Assert.Equal(1f, ResultsPanel.filledStars[3].fillAmount);
        Assert.InRange(ResultsPanel.filledStars[4].fillAmount, 0.54f, 0.55f);
        Assert.Equal(1f - ResultsPanel.filledStars[4].fillAmount, ResultsPanel.unfilledStars[4].fillAmount, 4);

        Assert.Null(handed);
        TestScene.Press(KeyCode.Escape);
        // The very summary object the game kept, handed on only when the results are left.
        Assert.Same(game.rhythmGameSummary, handed);
        Assert.Equal(15, handed.Hits);
        Assert.Equal(TestScene.MainScreen, TestScene.Top);
    }

    [Fact]
    public void ANumberKeyTapsOnlyThePromptOfThatNumberNearestItsBeat()
    {
        GigScene.Open();
        // Instantiate makes a copy, so replacing its events leaves the shared song asset
        // untouched.
        SongObject song = Object.Instantiate(AvailableSongs.Instance.Songs[0]);
        // Two prompts answering key 1, on screen together.
        song.SongEvents = new List<MiniGameTimedEvent> { new MiniGameTimedEvent(1, 4f, 1f, "square", 0), new MiniGameTimedEvent(2, 4.5f, 1f, "square", 0) };
        UIManager.Instance.rhythmGameView.Show(song);
        List<MiniGameTimedEvent> e = GigScene.Events;
        // The key taps only the prompt nearest its beat (4 s). The second prompt is still on
        // screen after it, and both count in the streak of 2.
        GigScene.Key(e[0]);
        Assert.NotNull(GigScene.Tap(e[1]));
        GigScene.Key(e[1]);
        Assert.Equal(2, GigScene.Game.LongestStreak);
        // The cheat and Escape end the game and leave its results, so the shared view isn't left
        // mid-song.
        TestScene.Click(GigScene.Cheat);
        TestScene.Press(KeyCode.Escape);
    }

    [Fact]
    public void PauseAsksToQuitOrResumeAndTheCheatFinalizesAPerfectGame()
    {
        GigScene.Open();
        RhythmGameSummary handed = null;
        UIManager.Instance.rhythmGameView.Show(AvailableSongs.Instance.Songs[1], s => handed = s);
        MiniGameTimedEventManager game = GigScene.Game;
        ConfirmationPanel confirm = UIManager.Instance.confirmationPanel;
        List<MiniGameTimedEvent> e = GigScene.Events;
        // One Perfect, 20 points, before pausing.
        GigScene.Key(e[0]);

        // Escape pauses; the song stands still under the question; Cancel resumes it.
        TestScene.Press(KeyCode.Escape);
        Assert.Equal(confirm.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("Song paused. Quit now and keep the score so far?", confirm.messageLabel.text);
        Assert.True(game.Paused);
        // Ten frames under the question leave song time exactly where it stopped.
        float paused = game.SongTime;
        EngineLoop.Run(10, GigScene.Dt);
        Assert.Equal(paused, game.SongTime);
        TestScene.Click(confirm.cancelButton);
        Assert.False(game.Paused);
        Assert.True(game.SongTime > paused);
        Assert.Equal(GigScene.View.canvas, TestScene.Top);

        // The pause button asks the same; quitting finishes the game with the score so far.
        TestScene.Click(GigScene.View.pauseButton);
        // The pause button cannot be clicked while its question is up, and becomes clickable again
        // once the question is answered.
        Assert.False(GigScene.View.pauseButton.interactable);
        TestScene.Click(confirm.confirmButton);
        Assert.True(GigScene.View.pauseButton.interactable);
        Assert.Equal(ResultsPanel.canvas, TestScene.Top);
        Assert.Equal("20", ResultsPanel.Score.text);
        // The events never reached are not counted as misses.
        Assert.Equal(new[] { "1", "0" }, new[] { ResultsPanel.PerfectCount.text, ResultsPanel.MissCount.text });
        // 1 hit of this song's events shows as 6.67%, which is 1/15.
        Assert.Equal("6.67%", ResultsPanel.Accuracy.text);
        TestScene.Press(KeyCode.Escape);
        Assert.Equal(20, handed.Score);

        // The cheat ends the next game at once as a perfect one.
        UIManager.Instance.rhythmGameView.Show(AvailableSongs.Instance.Songs[0], s => handed = s);
        EngineLoop.Step(GigScene.Dt);
        TestScene.Click(GigScene.Cheat);
        Assert.Equal(ResultsPanel.canvas, TestScene.Top);
        // The cheat scores nothing yet reports 100% accuracy, a 100% rating and a performance
        // rating of 1.
        Assert.Equal("0", ResultsPanel.Score.text);
        Assert.Equal("100.00%", ResultsPanel.Accuracy.text);
        EngineLoop.Run(50, GigScene.Dt);
        Assert.Equal("100%", ResultsPanel.Rating.text);
        TestScene.Press(KeyCode.Escape);
        Assert.Equal(1f, handed.PerformanceRating);
        Assert.Equal(TestScene.MainScreen, TestScene.Top);
    }
}
