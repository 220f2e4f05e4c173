using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class MethodExtensions
{
	private static System.Random random = new System.Random();
	
    public static T GetRandom<T>(this IList<T> list)
    {
        // An empty list returns default(T) instead of throwing.
        if (list.Count == 0) return default(T);
        return list[random.Next(0, list.Count)];
    }
    //performs an action on each item in a list

    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        source.ThrowIfNull("source");
        action.ThrowIfNull("action");

        foreach (var item in source)
        {
            action.Invoke(item);
        }
    }

    public static T ThrowIfNull<T>(this T value, string variableName) where T : class
    {
        if (value == null) throw new NullReferenceException(string.Format("Value is null: {0}", variableName));
        return value;
    }

    public static IEnumerable<IEnumerable<T>> Combinations<T>(this IEnumerable<T> elements, int k)
    {
        // Each element is paired only with elements after it, so results are unordered subsets
        // without repeats. Example: 4 elements and k 2 give 6 results.
        return k == 0 ? new[] { new T[0] } :
          elements.SelectMany((e, i) =>
            elements.Skip(i + 1).Combinations(k - 1).Select(c => (new[] { e }).Concat(c)));
    }
    
    public static void Shuffle<T>(this IList<T> list)
	{
		// Loop through array
		for(int i = 0; i < list.Count; i++)
		{
			// Choose a random object in the list
            int randomIndex = UnityEngine.Random.Range(i, list.Count);

            // Save the value of the current loop in a temporary variable.
			T temporary = list[i];
			
			// Switch the randomly chosen object with the next object in the list
			list[i] = list[randomIndex];
			
			// Complete the switch by switching the current object
			list[randomIndex] = temporary;
		}
	}
}
