/*
 * Defines four ways a game can end, two victories and two losses, as shared instances with
 * localized descriptions. It also decides from net worth and visited towns whether a victory has
 * been reached.
 */
using System;
using System.Linq;
using UnityEngine;

public class GameEndCondition
{
    private const float netWorthForVictory = 1000000f;
    private const float townVisitedRatioForVictory = 0.5f;

    public static int TownVisitsRequiredForVictory
    {
        // Rounds half the town count up: 15 towns need 8 visits, 14 need 7.
        get { return Mathf.CeilToInt(Player.Instance.map.TownCount*townVisitedRatioForVictory); }
    }

    public static int NetworthForVictory
    {
        get { return Convert.ToInt32(netWorthForVictory); } 
    }

    #region Constructor
    
    GameEndCondition(bool isVictory, string description)
    {
        IsVictory = isVictory;
        Description = description;
    }

    #endregion

    #region Public Properties

    public bool IsVictory { get; private set; }
    public string Description { get; private set; }
    
    public static GameEndCondition EconomicVictory { get { return conditions[0]; } }
    public static GameEndCondition CulturalVictory { get { return conditions[1]; } }
    public static GameEndCondition Bankruptcy { get { return conditions[2]; } }
    public static GameEndCondition BandUnpaid { get { return conditions[3]; } }

	public static GameEndCondition GameEndConditionMet
	{
		get 
		{
		    // Economic victory is checked first, so it wins when both hold; null means play
		    // continues.
		    if (Player.Instance.bank.NetWorth >= netWorthForVictory)
		    {
		        return EconomicVictory;
		    }
            // Compares with the unrounded half: with 15 towns in the map, 7 visits fall short of
            // 7.5 and 8 succeed.
            if (Player.Instance.map.GameMap.Count(x => x.Visited) >= Player.Instance.map.GameMap.Count * townVisitedRatioForVictory)
            {
                return CulturalVictory;
            }
            return null;
        }
	}

	#endregion

    #region Public Properties

    static string economicVictoryKey = "gameVictory_financial";
    static string culturalVictoryKey = "gameVictory_cultural";
    static string bankruptcyLossKey = "gameLoss_screen_bankruptcy";
    static string bandUnpaidLossKey = "gameLoss_screen_bandUnpaid";
    
    /// <summary>
    /// Descriptions are looked up once, when the class is first initialized, using the key fields
    /// declared above; the entry order fixes what the four properties return.
    /// </summary>
    static GameEndCondition[] conditions = {
		new GameEndCondition(true, Localization.Get(economicVictoryKey)), 
		new GameEndCondition(true, Localization.Get(culturalVictoryKey)), 
		new GameEndCondition(false, Localization.Get(bankruptcyLossKey)),
		new GameEndCondition(false, Localization.Get(bandUnpaidLossKey))
	};
    
	#endregion
}
