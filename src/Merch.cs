/*
 * Keeps the player's stock of merchandise types, copied from MerchDefaults, and saves or loads
 * each type's held quantity, markup and sales under its id.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class Merch : MonoBehaviour, IProfileData
{
	public string SaveDataKey
	{
		get
		{
			return "Merch";
		}
	}
	
	public List<MerchType> AvailableMerch { get; private set; }
	
	private void Awake()
	{
		// MerchDefaults.MerchTypes returns copies, so changes here do not alter the shared asset.
		AvailableMerch = new List< MerchType >( ScriptableSingleton<MerchDefaults>.Instance.MerchTypes );

		ProfileManager.AddProfileData(this);
	}
	
	public void ResetProfileData()
	{
		// clone the shared list and its elements
		AvailableMerch = new List<MerchType>(ScriptableSingleton<MerchDefaults>.Instance.MerchTypes);

		// Setting PercentMarkup also recomputes PlayerSetCost and saves the profile.
		foreach (MerchType t in AvailableMerch) {
			t.PercentMarkup = t.defaultMarkupPercent;
		}
	}
	
	public object CollectSaveData()
	{
		Dictionary<string, object> merchDict = new Dictionary<string, object>();
		
		foreach (MerchType t in AvailableMerch)
		{
			merchDict[t.id] = t.ToJson();
		}
		
		return merchDict;
	}
	
	public void ReadSaveData(object jsonObject)
	{
		Dictionary<string, object> merchObject = jsonObject as Dictionary<string, object>;
		
		foreach (MerchType t in AvailableMerch)
		{
			// Each id in the current list must be present in the saved dictionary, or the lookup
			// throws.
			t.FromJson( merchObject[t.id] );
		}
	}

    public float AverageMarkup()
    {
        float sum = 0;
        foreach(MerchType myMerch in AvailableMerch)
        {
            sum += myMerch.PercentMarkup;
        }
        // With an empty list this is 0 / 0, which gives NaN in float arithmetic.
        return sum / AvailableMerch.Count;
    }

    public MerchType getMerchTypeForId(string id)
    {
        foreach(MerchType myMerch in AvailableMerch)
        {
            if(myMerch.id == id)
            {
                return myMerch;
            }
        }
        // Logs an error and returns null when no type matches.
        Debug.LogError("Merch type with id " + id + " not found!");
        return null;
    }
}
