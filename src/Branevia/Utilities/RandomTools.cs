/*
 * Picks random elements, either uniformly from a list or array, or by weight from paired item and
 * weight sequences.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Utilities
{
	public class RandomTools
	{
		public static T GetRandomItem<T>(List<T> p_list)
		{
			if (p_list == null || p_list.Count == 0)
			{
				return default(T);
			}
			// Random.Range with int bounds excludes the maximum, so the index runs from 0 to Count
			// - 1.
			return p_list[Random.Range(0, p_list.Count)];
		}

		public static T GetRandomItem<T>(T[] p_array)
		{
			if (p_array == null || p_array.Length == 0)
			{
				return default(T);
			}
			return p_array[Random.Range(0, p_array.Length)];
		}

		public static T GetRandomItemFromWeightedList<T>(IEnumerable<T> p_list, IEnumerable<float> p_weights)
		{
			float totalWeight = 0f;
			foreach (float p_weight in p_weights)
			{
				totalWeight += p_weight;
			}
			using (IEnumerator<T> enumerator = p_list.GetEnumerator())
			{
				using (IEnumerator<float> enumerator2 = p_weights.GetEnumerator())
				{
					// With weights 1 and 3 the total is 4. A roll of 0.625 gives 2.5, which is not
					// below 1 and leaves 1.5, which is below 3, so the second item is chosen. A
					// roll of exactly 1 can end the loop without a pick and return default(T).
					float remaining = totalWeight * Random.value;
					while (enumerator.MoveNext() && enumerator2.MoveNext())
					{
						float current = enumerator2.Current;
						if (remaining < current)
						{
							return enumerator.Current;
						}
						remaining -= current;
					}
				}
			}
			return default(T);
		}
	}
}
