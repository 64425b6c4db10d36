/*
 * Builds slash-separated hierarchy paths and uses them to find the matching object under another
 * root, such as a copy of a hierarchy. It also searches upward through parents for a component.
 */
using UnityEngine;

namespace Branevia.Utilities
{
	public class TransformTools : MonoBehaviour
	{
		public static string GetPath(Component p_node, Component p_root = null)
		{
			// Recurses up through parents until the parent is p_root. With the chain A/B/C,
			// GetPath(C, A) gives "B/C"; with p_root null the path starts at the top-level object.
			// If p_root is not an ancestor, the recursion reaches a null parent and throws.
			string name = p_node.transform.name;
			if (p_node.transform.parent == p_root)
			{
				return name;
			}
			return GetPath(p_node.transform.parent, p_root) + "/" + name;
		}

		public static T GetSame<T>(Component p_root, Component p_originalRoot, T p_original) where T : Component
		{
			// Find returns null when the other hierarchy lacks that path, and the chained
			// GetComponent then throws NullReferenceException.
			return p_root.transform.Find(GetPath(p_original, p_originalRoot != null ? p_originalRoot.transform : null)).GetComponent<T>();
		}

		public static T GetSame<T>(GameObject p_root, GameObject p_originalRoot, T p_original) where T : Component
		{
			return p_root.transform.Find(GetPath(p_original, p_originalRoot.transform)).GetComponent<T>();
		}

		public static GameObject GetSame(GameObject p_root, GameObject p_originalRoot, GameObject p_original)
		{
			return p_root.transform.Find(GetPath(p_original.transform, p_originalRoot.transform)).gameObject;
		}

		/// <summary>
		/// Checks the object itself first, then each ancestor in turn, and returns the nearest
		/// match or null.
		/// </summary>
		public static T FindInParents<T>(Transform p_object) where T : Component
		{
			if (p_object == null)
			{
				return (T)((object)null);
			}
			T component = p_object.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
			if (p_object.parent == null)
			{
				return (T)((object)null);
			}
			return FindInParents<T>(p_object.parent);
		}
	}
}
