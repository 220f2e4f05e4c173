/*
 * Maps raw hype to a 0–1 rating and back: linear up to 100 raw (0.2), then log base 4, so 400 raw
 * gives (1 + 1) / 5 = 0.4.
 */
using UnityEngine;

public static class HypeMath
{
		public static float ToRating(float rawHype)
		{
				if (rawHype < 0)
				{
						return 0f;
				}

				if (rawHype <= 100)
				{
						// 0.0 - 0.2
						return rawHype / 500f;
				}

				// 100+ (0.2 - 1.0)
				return Mathf.Clamp01((Mathf.Log(rawHype / 100f, 4f) + 1) / 5f);
		}

		/// <summary>
		/// Inverse of ToRating: 0.4 gives 4^(2 − 1) × 100 = 400.
		/// </summary>
		public static float ToRaw(float rating)
		{
				if (rating <= 0.2f)
				{
						// 0.0 - 0.2
						return rating * 500f;
				}

				// 100+ (0.2 - 1.0)
				return Mathf.Pow(4f, (rating * 5f) - 1f) * 100f;
		}
}
