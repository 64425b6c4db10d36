using System.Collections.Generic;
using UnityEngine;

public static class TransformUtils
{
	/// <summary>
	/// Parents p_child under p_parent and puts it at the parent's origin, unrotated and at scale one,
	/// as a freshly placed list item or car model should be.
	/// </summary>
	public static void SetParent(Transform p_child, Transform p_parent)
	{
		p_child.SetParent(p_parent, false);
		p_child.localPosition = Vector3.zero;
		p_child.localRotation = Quaternion.identity;
		p_child.localScale = Vector3.one;
	}

	public static void ChangeLayersRecursively(Transform p_transform, int p_layer)
	{
		p_transform.gameObject.layer = p_layer;
		for (int i = 0; i < p_transform.childCount; i++)
		{
			ChangeLayersRecursively(p_transform.GetChild(i), p_layer);
		}
	}

	/// <summary>
	/// Puts the object and everything under it on the layer.
	/// </summary>
	public static void SetLayer(this Transform self, int p_layer)
	{
		ChangeLayersRecursively(self, p_layer);
	}

	/// <summary>
	/// The names of the object and up to p_depth - 1 of its parents, outermost first, e.g.
	/// "Canvas/Panel/Label" for a depth of 3.
	/// </summary>
	public static string GetHierarchyNames(this Transform self, int p_depth)
	{
		List<string> names = new List<string>();
		Transform current = self;
		while (current != null && names.Count < p_depth)
		{
			names.Insert(0, current.name);
			current = current.parent;
		}
		return string.Join("/", names.ToArray());
	}
}
