/*
 * Returns scene objects and loaded assets of a type, including inactive ones. It asks
 * Resources.FindObjectsOfTypeAll for them, then drops entries whose GameObject hide flags equal
 * NotEditable or HideAndDontSave exactly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Utilities
{
	public class GameObjectTools
	{
		public static IEnumerable<T> FindObjectsOfTypeIncludeDisabled<T>() where T : Component
		{
			T[] array = Resources.FindObjectsOfTypeAll(typeof(T)) as T[];
			return Enumerable.Where(array, delegate(T obj)
			{
				// The test is exact equality, so an object carrying NotEditable together with
				// another flag still passes the filter.
				return obj.gameObject.hideFlags != HideFlags.NotEditable && obj.gameObject.hideFlags != HideFlags.HideAndDontSave;
			});
		}

		public static IEnumerable<GameObject> GetAllGameObjectsIncludeDisabled()
		{
			GameObject[] array = Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[];
			return Enumerable.Where(array, delegate(GameObject obj)
			{
				return obj.hideFlags != HideFlags.NotEditable && obj.gameObject.hideFlags != HideFlags.HideAndDontSave;
			});
		}
	}
}
