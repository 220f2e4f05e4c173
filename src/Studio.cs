/*
 * Tracks the last recorded single: its rating, a history of all ratings, and the number of
 * calendar ticks since it was recorded. Init must be called to hook TimePassed to the calendar
 * tick and to register with ProfileManager. A new recording resets the counter and sets
 * newSongRecorded, which TimePassed clears once more than eight ticks have passed. Saving stores
 * the counter, the last rating and the history as a positional array.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class Studio : IProfileData
{

    /// <summary>
    /// After a reset this starts at int.MaxValue, which is above the eight-tick window, so a loaded
    /// value like that does not set a recent single.
    /// </summary>
    public int TimeSinceLastSingle { get; private set; }
    public float LastSinglePerformance { get; private set; }
    public bool newSongRecorded = false;
    public List<float> PerformanceHistory;

    public void Init()
    {
        Player.Instance.calendar.Tick += TimePassed;
        ResetValues();
        ProfileManager.AddProfileData(this);
    }

    public void ResetValues()
    {
        PerformanceHistory = new List<float>();
        TimeSinceLastSingle = int.MaxValue;
        newSongRecorded = false;
        LastSinglePerformance = 0f;
    }

    public void NewSingleRecorded(RhythmGameSummary summary)
    {
        // The state change and the save are wrapped in a save batch push and pop.
        ProfileManager.PushSaveBatch();
        PerformanceHistory.Add(summary.PerformanceRating);
        TimeSinceLastSingle = 0;
        newSongRecorded = true;
        LastSinglePerformance = summary.PerformanceRating;
        Debug.Log(string.Format("{0} \n {1} \n {2}", TimeSinceLastSingle, LastSinglePerformance, newSongRecorded));
        ProfileManager.Save();
        ProfileManager.PopSaveBatch();
    }

    public bool TimePassed(Calendar c)
    {
        if (newSongRecorded == true)// if you've release a song recently
        {
            // The counter advances only while the flag is on; a single recorded at 0 clears the
            // flag on the tick that reaches 9, and the counter then stays at 9.
            TimeSinceLastSingle++;
            Debug.Log(string.Format("Single will remain popular for {0}", TimeSinceLastSingle));// then record time
            if (TimeSinceLastSingle > 8)
            {// after some time you will receive no benefits from a hotter song
                newSongRecorded = false;
            }
        }
        // Always returns false to the calendar tick.
        return false;
    }

    #region IProfileData

    public string SaveDataKey
    {
        get
        {
            return "StudioClassKey";
        }
    }

    public object CollectSaveData()
    {
        return new object[] { TimeSinceLastSingle, LastSinglePerformance, PerformanceHistory };
    }

    public void ReadSaveData(object jsonObject)
    {
        IList savedValues = jsonObject as IList;
        TimeSinceLastSingle = Json.Int32(savedValues[0]);
        LastSinglePerformance = Json.Single(savedValues[1]);

        // When only two entries are saved, the history already in memory is kept as it was.
        if (savedValues.Count > 2)
        {
            PerformanceHistory = new List<float>();
            List<object> savedHistory = savedValues[2] as List<object>;
            for (int r = 0; r < savedHistory.Count; r++)
            {
                PerformanceHistory.Add(Json.Single(savedHistory[r]));
            }
        }

        // Restores the flag from the counter with the same eight-tick limit that TimePassed uses;
        // a larger value leaves the flag unchanged.
        if (TimeSinceLastSingle <= 8) { newSongRecorded = true; }
    }

    public void ResetProfileData()
    {
        ResetValues();
    }

    #endregion
}
