/*
 * Holds promotion tuning values and the default ad campaigns, and looks up a campaign template by
 * ad type.
 */
using System;
using UnityEngine;

public class Promotion : ScriptableSingleton<Promotion>
{
    public enum AdType
    {
		flyers,
		print,
		radio,
		bigRadio,
		broadcast,
		socialMedia
    }

    [SerializeField]
    private AdCampaign[] defaultAddCampaigns;
    /// <summary>
    /// Every read builds a new array of shallow copies, so callers can change a campaign without
    /// changing the asset.
    /// </summary>
    public AdCampaign[] DefaultAddCampaigns
    {
        get
        {
            // deep copy
            AdCampaign[] copies = Array.ConvertAll(defaultAddCampaigns, (x => x.ShallowCopy()));
            return copies;
        }
    }

    /// <summary>
    /// Fractions of fans added to a town's hype for fans in the town, the province and the whole
    /// map; see Town.HypeFromFans.
    /// </summary>
    public float HypeFromFansLocal = 0.2f;
    public float HypeFromFansProvincial = 0.05f;
    public float HypeFromFansGlobal = 0.01f;
	                                                                    
    public float SongRecordingCost = 5000f;

    /// <summary>
    /// Each loop step reads DefaultAddCampaigns and builds a fresh copy of the array, so the
    /// campaign returned is a copy.
    /// </summary>
    public bool TryGetCampaign(AdType adType, out AdCampaign adCampaign)
    {
        for (int i=0;i<DefaultAddCampaigns.Length;++i)
        {
            if (DefaultAddCampaigns[i].adType == adType)
            {
                adCampaign = DefaultAddCampaigns[i];
                return true;
            }
        }

        // When no campaign has the type, an exception is logged rather than thrown, and false is
        // returned.
        Debug.LogException(new Exception("Missing Ad campaign, check ScriptableObject"));
        adCampaign = null;
        return false;
    }

}
