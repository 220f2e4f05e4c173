/*
 * Saves and restores the single tour in progress, held in the static ActiveTour that Tour itself
 * sets and clears. Saving writes the tour's JSON, or null when there is none. Loading rebuilds the
 * tour and reopens the gig panel, so play continues at the next venue.
 */
using UnityEngine;
using MiniJSON;

public class TourProfileData : IProfileData
{
    public static Tour ActiveTour;

    #region IProfileData

    public string SaveDataKey
    {
        get
        {
            return "Tour";
        }
    }

    public object CollectSaveData()
    {
        if (ActiveTour != null)
        {
            return ActiveTour.ToJson();
        }
        return null;
    }

    public void ReadSaveData(object jsonObj)
    {
        // A null save gives a null tour, so no tour is resumed.
        ActiveTour = Tour.FromJson(jsonObj);

        if (ActiveTour != null)
        {
            ResumeTourInProgress();
        }
    }

    public void ResetProfileData()
    {
        ActiveTour = null;
    }

    void ResumeTourInProgress()
    {
        Debug.Log("Resuming tour in progress");
        UIManager.Instance.playGigPanel.Show(ActiveTour);
    }

    #endregion
}
