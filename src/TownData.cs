/*
 * Holds a town's fixed data as an asset.
 */
using UnityEngine;

public class TownData : ScriptableObject
{
		public string       Name;
		public int          Population;
		public Vector2      Coordinates;
		public Vector2      PinCoordinates;
		public float        Latitude;
		public float        Longitude;
    	public Map.ProvinceNames Province;
    	/// <summary>
    	/// True only for Yukon, Northwest Territories and Nunavut.
    	/// </summary>
    	public bool SubsidizedTravel
    	{
    		get
    		{
    		    return Province == Map.ProvinceNames.Yukon
                    || Province == Map.ProvinceNames.NorthwestTerritories
                    || Province == Map.ProvinceNames.Nunavut;
    		}
    	}
}
