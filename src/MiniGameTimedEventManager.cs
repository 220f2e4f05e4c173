/*
 * Runs one round of the rhythm mini-game. OnEnable resets all state, sorts the song's events by
 * start time and starts playback, delaying it when the countdown would begin before one second.
 * Each frame, Update spawns a tap prompt under Panel for each event whose start time has passed
 * and prunes ActiveEvents. Once the song has ended unpaused with no events left, it builds a
 * RhythmGameSummary and calls OnCompletedGame. Prompts call ButtonTapped or MissedEvent, which
 * grade the tap by its distance from the beat, update score, combo and per-quality counts, and
 * raise SuccessEvent or FailEvent.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MiniGameTimedEventManager : MonoBehaviour
{
    #region Balancing
        /// <summary>
        /// The success max delta time. Measured in seconds.
        /// </summary>
        public const float EventSuccessMaxDeltaTime = 0.2f;
        /// <summary>
        /// The success perfect delta time. Measured in seconds.
        /// </summary>
        public const float EventSuccessPerfectDeltaTime = 0.1f;

        /// <summary>
        /// Caps ComboMultiplier, and GetScoreForQuality also returns it as the score for a Good
        /// hit.
        /// </summary>
        private const int maxCombo = 10;
    #endregion

	public List<MiniGameTimedEvent> SongEvents = new List<MiniGameTimedEvent> ();
	public List<MiniGameTimedEvent> ActiveEvents = new List<MiniGameTimedEvent> ();
	/// <summary>
	/// Walks the sorted events; Current is the next event that has not been spawned yet.
	/// </summary>
	public IEnumerator<MiniGameTimedEvent> EventOnDeck;
	/// <summary>
	/// Set when the enumerator runs out, which stops spawning and is one of the conditions for
	/// isDone.
	/// </summary>
	public bool Finished;

    public RhythmGameSummary rhythmGameSummary;
    
	public SongObject SongToPlay;

	public GameObject Prefab;

	public GameObject Panel;

    public ScorePanel ScorePanel;

    public BeatAccuracyDisplay BeatAccuracyDisplay;

	public AudioSource SongPlayer;

    public AudioSource EffectPlayer;

    public AudioClip FailSound;

    public AudioClip SuccessSound;

    #region Events
        /// <summary>
        /// The countdown display compares this against GameActiveTime; SetUpManager sets it and
        /// never lets it fall below one second.
        /// </summary>
        public float CountdownStartTime
        {
            get;
            private set;
        }

		/// <summary>
		/// Callback for when a certain TimedEvent is tapped successfully
		/// </summary>
		/// <param name="e">A given tap event to do a success callback on</param>
		public delegate void SuccessEventHandler (MiniGameTapEvent e);
		/// <summary>
		/// Raised directly in SucceededTap, so a handler must be attached before any tap is graded
		/// Good or Perfect.
		/// </summary>
		public event SuccessEventHandler SuccessEvent;
		
		/// <summary>
		/// Callback for when a certain TimedEvent fails because it is missed or incorrectly tapped
		/// </summary>
		/// <param name="e">The TimeEvent that was failed to complete in time or had an invalid tap</param>
		public delegate void FailEventHandler (MiniGameTapEvent e);
		/// <summary>
		/// Raised directly by MissedEvent and FailedTap, so a handler must be attached before any
		/// miss or bad tap.
		/// </summary>
		public event FailEventHandler FailEvent;

		/// <summary>
		///  Callback to be invoked once the minigame is fully completed
		/// </summary>
        public Action OnCompletedGame;
    #endregion

	public bool isDone {
		get {
			// Finished alone is not enough: the song must also have stopped without being paused.
			return !SongPlayer.isPlaying && !Paused && Finished;
		}
	}

	public int SuccessCount = 0;
	public int SuccessInARow = 0;
	public int LongestStreak = 0;
	public int Score = 0;
	public bool Paused = false;

    /// <summary>
    /// The song time in seconds.
    /// </summary>
    public float SongTime
    {
        // Follows the audio clip position, so pausing the song also freezes all event timing.
        get { return SongPlayer.time; }
    }

    private float lastEnabledTime = 0.0f;
    public float GameActiveTime {
        get {
            // Seconds since the last OnEnable, counted with Time.time, so it keeps running while
            // the song is paused.
            return Time.time - lastEnabledTime;
        }
    }

    public int ComboMultiplier
    {
        get {
            // E.g. a streak of 0 gives ×1, a streak of 4 gives ×5, and a streak of 9 or more gives
            // ×10.
            return Mathf.Min(SuccessInARow + 1, maxCombo);
        }
    }

    public int PerfectScore {
        get { 
            int numEvents = SongToPlay.SongEvents.Count;
            int comboProgression = Mathf.Min(maxCombo, numEvents);
            // Adds 1 through k for the first k events while the combo ramps up, then maxCombo for
            // each remaining event, and multiplies by the Perfect score, e.g. 15 events give 55 +
            // 10×5 = 105, ×20 = 2100.
            int comboScore = (((comboProgression * comboProgression) + comboProgression) / 2) + (maxCombo * (numEvents - comboProgression));
            return comboScore * GetScoreForQuality(SuccessQuality.Perfect);
        }
    }

    public float PerformanceRating {
        get {
            if (Score == 0) {
                return 0f;
            }

            // A squared ratio of logarithms, e.g. Score 100 against PerfectScore 10000 gives 0.5
            // squared = 0.25.
            float fuzzyFactor = Mathf.Log(Score) / Mathf.Log(PerfectScore);
            return fuzzyFactor * fuzzyFactor;
        }
    }
    public void TogglePauseSong()
    {
        // Toggles only when the player state and Paused agree, so a stopped, unpaused song is left
        // as it is.
        if (SongPlayer.isPlaying && !Paused)
        {
            SongPlayer.Pause();
            Paused = true;
        }
        else if (!SongPlayer.isPlaying && Paused)
        {
            SongPlayer.Play();
            Paused = false;
        }
        Debug.Log("pausedPressed");
    }

    public void StopSong()
    {
        SongPlayer.Stop();
    }

	/// <summary>
	/// Runs on every OnEnable, so re-enabling the manager restarts the round from the first event.
	/// </summary>
	private void SetUpManager()
	{
        SongPlayer.time = 0f;
		var sorted = SongToPlay.SongEvents.OrderBy(o => o.StartTime).ToList();

		EventOnDeck = sorted.GetEnumerator();
		// Moves onto the first event, which the lead-time math below reads, so the song needs at
		// least one event.
		EventOnDeck.MoveNext ();

		Finished = false;
		Paused = false;
		SuccessCount = 0;
		SuccessInARow = 0;
		Score = 0;
        LongestStreak = 0;
        lastEnabledTime = Time.time;

        hitsByQuality.Clear();
        // Every quality starts at zero, so later increments and the summary reads always find a
        // key.
        foreach (SuccessQuality quality in Enum.GetValues(typeof(SuccessQuality)))
        {
            hitsByQuality[quality] = 0;
        }
        ScorePanel.UpdateLabels();

        // Figure out how much pre-song buffer time we need.
        var beatspersec = SongToPlay.bpm / 60f;
        // The number of beats the first prompt is visible, rounded up, e.g. 1.2 s at 120 bpm is
        // 2.4, which becomes 3.
        var secondaryBuffer = Mathf.CeilToInt(EventOnDeck.Current.Duration * beatspersec);
        var primaryBuffer = 4;
        // The countdown begins four beats plus that buffer before the first beat, e.g. first
        // ActionTime 4 s, 3 buffer beats and 0.5 s per beat give 4 − 7×0.5 = 0.5.
        CountdownStartTime = EventOnDeck.Current.ActionTime - (primaryBuffer + secondaryBuffer) * SongToPlay.SecondsPerBeat;

        // If we don't have enough time, add it to the start of the song.

        var absoluteMinLeadTime = 1.0f;
        var deltaMinLeadtime = 0.0f;
        // Any shortfall below one second is added as a playback delay; in that example 0.5 becomes
        // 1.0 and the song starts 0.5 s late.
        if (CountdownStartTime < absoluteMinLeadTime) {
            deltaMinLeadtime = absoluteMinLeadTime - CountdownStartTime;
            CountdownStartTime += deltaMinLeadtime;
        } else {
            deltaMinLeadtime = 0f;
        }


		SongPlayer.clip = SongToPlay.SongAudio;
        if (deltaMinLeadtime <= 0) {
		    SongPlayer.Play ();
        } else {
            SongPlayer.PlayDelayed(deltaMinLeadtime);
        }
	}

    public int GetBeat()
    {
        float beatsPerSecond = SongToPlay.bpm / 60f;
        float beat = beatsPerSecond * SongPlayer.time;

        // E.g. 120 bpm at 2.7 s gives 5.4, which floors to beat 5.
        return Mathf.FloorToInt(beat);
    }

    public void DebugSetNormalizedTime(float normalizedTime)
    {
        if (SongPlayer.isPlaying)
        {
            ActiveEvents.Clear();
            // Seeks by sample count, e.g. 0.5 jumps to the middle of the clip.
            SongPlayer.timeSamples = (int)(SongPlayer.clip.samples * normalizedTime);
            // Restarts from the first event; TryStartNewEvent then steps past events whose
            // ActionTime is already behind the new position.
            EventOnDeck.Reset();
            EventOnDeck.MoveNext();
            Finished = false;
        }
    }

	public void ButtonTapped(MiniGameTapEvent tapEvent)
	{
        // Grading depends only on distance from ActionTime; GetSuccessQuality never returns Miss,
        // so the default branch is for unexpected values only.
        var quality = GetSuccessQuality(tapEvent.Data.ActionTime);

        switch (quality) {
            case SuccessQuality.Bad:
			FailedTap(tapEvent);
                break;
            case SuccessQuality.Good:
            case SuccessQuality.Perfect:
                SucceededTap(tapEvent, quality);
                break;
            default:
                Debug.LogError("Could not handle beat accuracy level " + quality);
                break;
        }
	}

    /// <summary>
    /// Gets the success quality for a given action time.
    /// </summary>
    /// <returns>The success quality.</returns>
    /// <param name="actionTime">The event action time in seconds.</param>
    public SuccessQuality GetSuccessQuality(float actionTime)
    {
        var deltaTime = Mathf.Abs(SongTime - actionTime);
        // E.g. 0.25 s off is Bad, 0.15 s or exactly 0.2 s is Good, and 0.05 s is Perfect.
        if (deltaTime > EventSuccessMaxDeltaTime)
        {
            return SuccessQuality.Bad;
        }
        if (deltaTime > EventSuccessPerfectDeltaTime)
        {
            return SuccessQuality.Good;
        }
        return SuccessQuality.Perfect;
    }

	void Success(MiniGameTapEvent mgevent)
	{
			mgevent.Success = true;
	}

    public int GetScoreForQuality(SuccessQuality quality)
    {
        switch (quality) {
            case SuccessQuality.Miss:
            case SuccessQuality.Bad:
                return 0;
            case SuccessQuality.Good:
                return maxCombo;
            case SuccessQuality.Perfect:
                return 20;
            default:
                Debug.LogWarning("No score defined for quality " + quality);
                return 0;
        }
    }

	public void MissedEvent(MiniGameTapEvent tapEvent)
	{
		SuccessInARow = 0;
		// A miss resets the combo but, unlike FailedTap, plays no fail sound.
		hitsByQuality[SuccessQuality.Miss]++;
        BeatAccuracyDisplay.Show(SuccessQuality.Miss);
		FailEvent(tapEvent);
	}

    private void SucceededTap(MiniGameTapEvent tapEvent, SuccessQuality quality)
    {
        tapEvent.Success = true;
        // The multiplier uses the streak from before this hit, so the first hit of a streak scores
        // ×1, e.g. a Perfect on a streak of 3 adds 4 × 20 = 80.
        Score += ComboMultiplier * GetScoreForQuality(quality);
        SuccessCount++;
        SuccessInARow++;
        if (SuccessInARow > LongestStreak)
        {
            LongestStreak = SuccessInARow;
        }
        hitsByQuality[quality]++;
        BeatAccuracyDisplay.Show(quality);
        PlaySuccessEffect();
        SuccessEvent(tapEvent);
    }

	void FailedTap(MiniGameTapEvent tapEvent)
	{
		// The Fail flag makes the prompt destroy itself on its next Update.
		tapEvent.Fail = true;
		SuccessInARow = 0;
        hitsByQuality[SuccessQuality.Bad]++;
        PlayFailEffect();
        BeatAccuracyDisplay.Show(SuccessQuality.Bad);
		FailEvent(tapEvent);
	}

	void OnEnable ()
	{
		SetUpManager ();
	}

	

	// Update is called once per frame
	void Update () 
	{
        // Escape toggles pause only while this object's canvas is on top of CanvasStack.
        if (Input.GetKeyDown(KeyCode.Escape) && CanvasStack.Peek() == GetComponent<Canvas>())
        {
            TogglePauseSong();
        }

        UpdateCountdown();

		if (!Finished) {
			TryStartNewEvent();
		}

		if (ActiveEvents.Count > 0) {
			RemoveFinishedEvents ();
		}

		// isDone stays true once reached, so the summary is rebuilt and OnCompletedGame is called
		// on every frame until the manager is disabled.
		if (isDone) 
		{
            FinalizeRhythmGame();
            if (OnCompletedGame != null)
            {
                OnCompletedGame();
			}
		}
	}

    /// <summary>
    /// Updates the countdown visualization.
    /// </summary>
    void UpdateCountdown()
    {
    }

    public void FinalizeRhythmGame()
    {
        RhythmGameSummary summary = new RhythmGameSummary();
        summary.Hits = SuccessCount;
        summary.Score = Score;
        summary.LongestStreak = LongestStreak;
        summary.SongPlayed = SongToPlay;
        // Hits divided by the song's event count, e.g. 12 of 16 gives 0.75.
        summary.Accuracy = (float)SuccessCount / (float)SongToPlay.EventCount;
        summary.PerformanceRating = PerformanceRating;
        summary.Perfects = hitsByQuality[SuccessQuality.Perfect];
        summary.Goods = hitsByQuality[SuccessQuality.Good];
        summary.Bads = hitsByQuality[SuccessQuality.Bad];
        summary.Misses = hitsByQuality[SuccessQuality.Miss];

        rhythmGameSummary = summary;
    }

    /// <summary>
    /// Stores a zeroed summary for a round that was not played, keeping only the song.
    /// </summary>
    public void SkipRhythmGame()
    {
        RhythmGameSummary summary = new RhythmGameSummary();
        summary.Hits = 0;
        summary.Score = 0;
        summary.LongestStreak = 0;
        summary.SongPlayed = SongToPlay;
        summary.Accuracy = 0;
        summary.PerformanceRating = 0;
        summary.Perfects = 0;
        summary.Goods = 0;
        summary.Bads = 0;
        summary.Misses = 0;

        rhythmGameSummary = summary;
    }

	void GenerateResults()
	{

	}

    #region Internal RhythmGame Logic
        private Dictionary<SuccessQuality, int> hitsByQuality = new Dictionary<SuccessQuality, int>();
        void RemoveFinishedEvents()
        {
            // Drops an event once it is EventSuccessMaxDeltaTime past its beat, the same cutoff a
            // prompt uses to report a miss.
            ActiveEvents.RemoveAll(x => x.ActionTime + MiniGameTimedEventManager.EventSuccessMaxDeltaTime < SongTime);
        }

		void StartTimedEventTap (MiniGameTimedEvent toStart)
		{
			var tapObject = Instantiate(Prefab);
			// Passing true keeps the prefab's world position; the prompt's own Start then
			// re-anchors it.
			tapObject.transform.SetParent (Panel.transform, true);
			var tapEvent = tapObject.GetComponent <MiniGameTapEvent> ();
			if (tapEvent != null) {
				tapEvent.Data = toStart;
			}
			// Adds EventOnDeck.Current, which the only caller also passes as toStart.
			ActiveEvents.Add (EventOnDeck.Current);
			tapEvent.Manager = this;
			// Data and Manager are already set when the prompt's Start runs after activation.
			tapObject.SetActive (true);
		}

		void TryStartNewEvent ()
		{
            if (IsTimeForNewEvent())
            {
				// Check for intentionally offset events here
                if (EventOnDeck.Current.ActionTime >= SongTime)
                {
                    StartTimedEventTap(EventOnDeck.Current);
                }
				// Recursing lets a single frame spawn every event whose start time has passed, not
				// just one.
				if (EventOnDeck.MoveNext ()) {
					TryStartNewEvent ();
				} else {
					Debug.Log ("End Of Input on EventsList");
					Finished = true;
				}
			}
		}
		
		bool IsTimeForNewEvent ()
		{
            // Because the events are sorted by StartTime, checking only the next one is enough.
            return EventOnDeck.Current.StartTime < SongTime;
		}

		bool InRange (float val, float min, float max)
		{
			// Both bounds are exclusive.
			if (val > min && val < max) {
				return true;
			} else {
				return false;
			}
		}

        void PlaySuccessEffect()
        {
            // A missing clip is skipped without playing any sound.
            if (SuccessSound)
            {
                EffectPlayer.PlayOneShot(SuccessSound);
            }
        }

        void PlayFailEffect()
        {
            if (FailSound)
            {
                EffectPlayer.PlayOneShot(FailSound);
            }
        }
    #endregion
}
