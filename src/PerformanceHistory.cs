/*
 * Keeps the list of gig performance ratings that Tour appends after each gig and counts how many
 * pass the star thresholds. Each new instance registers itself with ProfileManager, which saves
 * and restores the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

public class PerformanceHistory : IProfileData
{
    private List<float> ResultList;
    #region IProfileData

    public string SaveDataKey
    {
        get
        {
            return "PerformanceHistory";
        }
    }

    public void AddPerformanceRating(float rating)
    {
        ResultList.Add(rating);
    }

    public int NumSongsFiveStarred()
    {

        // Counts only ratings strictly above 0.8, so a rating of exactly 0.8 is not counted as
        // five stars.
        return ResultList.Where(x => (x > .8f)).ToList().Count;
    }

    /// <summary>
    /// Counts ratings strictly above 0.6, four stars or more on the same scale.
    /// </summary>
    public int NumSongsFourStarred()
    {
        return ResultList.Where(x => (x > .6f)).ToList().Count;
    }

    public void ResetProfileData()
    {
        ResultList = new List<float>();
    }

    public object CollectSaveData()
    {
        return ResultList;
    }

    public void ReadSaveData(object jsonObject)
    {
        // The list is rebuilt from scratch, replacing any ratings held before, and each saved
        // entry is converted back with Json.Single.
        List<object> parsed = jsonObject as List<object>;
        ResultList = new List<float>();
        for (int i = 0; i < parsed.Count; i++)
        {
            ResultList.Add(Json.Single(parsed[i]));
        }
    }
    public PerformanceHistory()
    {
        ResultList = new List<float>();
        ProfileManager.AddProfileData(this);
    }
    #endregion
}
