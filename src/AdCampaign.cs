/*
 * Describes one advertising campaign by its type, duration, hype bonus and base cost, and prices
 * it for a town by scaling the base cost by the town's size and province. ToJson and FromJson
 * round-trip the four fields as a positional array, so their element orders must stay the same.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AdCampaign
{
    public Promotion.AdType adType;
    public int Duration;
    public int HypeBonus;
    public float BaseCost;

    /// <summary>
    /// Fields not set here keep their defaults, so BaseCost stays 0 until assigned and an unset
    /// campaign costs nothing in any town.
    /// </summary>
    public AdCampaign() // default values
    {
        //pertains most to fliers. could make changes with possible new types of promotions
        HypeBonus = 100;
        Duration = 4;
        adType = Promotion.AdType.flyers;
    }

    public AdCampaign ShallowCopy()
    {
        return new AdCampaign()
        {
            Duration = this.Duration,
            HypeBonus = this.HypeBonus,
            adType = this.adType,
            BaseCost = this.BaseCost
        };
    }

    /// <summary>
    /// Multiplies BaseCost by a population band and a province band; for example, a BaseCost of 200
    /// in a Manitoba town of 100000 people gives 200 × 0.75 × 0.8 = 120.
    /// </summary>
    public float CostForTown(Town town)
    {
        float sizeScaler;

        if (town.Population <= 25000)
        {
            sizeScaler = 0.5f;
        }
        else if (town.Population <= 250000)
        {
            sizeScaler = 0.75f;
        }
        else
        {
            sizeScaler = 1.0f;
        }

        float costScaler;
        switch (town.Province)
        {
            case Map.ProvinceNames.BritishColumbia:
            case Map.ProvinceNames.Alberta:
            case Map.ProvinceNames.Ontario:
            case Map.ProvinceNames.Quebec:
                costScaler = 1.0f;
                break;
            case Map.ProvinceNames.Saskatchewan:
            case Map.ProvinceNames.Manitoba:
            case Map.ProvinceNames.NovaScotia:
            case Map.ProvinceNames.NewBrunswick:
                costScaler = 0.8f;
                break;
            case Map.ProvinceNames.NewfoundlandLabrador:
            case Map.ProvinceNames.PEI:
            case Map.ProvinceNames.Yukon:
            case Map.ProvinceNames.Nunavut:
            case Map.ProvinceNames.NorthwestTerritories:
                costScaler = 0.6f;
                break;
            // A province not listed here falls back to the full rate and logs a warning instead of
            // failing.
            default:
                Debug.LogWarning("Unknown province type " + town.Province);
                costScaler = 1.0f;
                break;
        }
        return BaseCost * sizeScaler * costScaler;
    }

    public object ToJson()
    {
        // The element order here is the index order FromJson reads back: type as an int, then
        // duration, hype bonus and cost.
        return new object[] { (int)adType, Duration, HypeBonus, BaseCost };
    }

    public static AdCampaign FromJson(object jsonObj)
    {
        // Starts from the default constructor, although all four fields are then overwritten from
        // the array.
        AdCampaign ad = new AdCampaign();
        var json = jsonObj as IList<object>;

        ad.adType = (Promotion.AdType)Json.Int32(json[0]);
        ad.Duration = Json.Int32(json[1]);
        ad.HypeBonus = Json.Int32(json[2]);
        ad.BaseCost = Json.Single(json[3]);

        return ad;
    }
}
