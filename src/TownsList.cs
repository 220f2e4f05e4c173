/*
 * Lists the TownData assets, reached through the static Towns property.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownsList : ScriptableSingleton<TownsList>
{
	[SerializeField]
	private List<TownData> towns = new List<TownData>();

	public static IEnumerable<TownData> Towns
	{
		get { return Instance.towns; }
	}
}
