/*
 * Supplies the default merchandise types from a serialized asset.
 */
using System;
using UnityEngine;

public class MerchDefaults : ScriptableSingleton<MerchDefaults>
{
	[SerializeField]
	private MerchType[] merchTypes = new MerchType[0];
	
	/// <summary>
	/// Each read returns fresh memberwise copies of the stored types.
	/// </summary>
	public MerchType[] MerchTypes
	{
		get
		{
			// deep copy
			MerchType[] copies = Array.ConvertAll(merchTypes, (x => x.ShallowCopy()));
			return copies;
		}
	}
}
