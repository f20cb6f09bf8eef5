/*
 * Transform helpers. RecursiveFindObject searches depth-first, checking each child before that
 * child's descendants, and returns the first name match or null; the root itself is never checked.
 * RecursiveFindType returns that match's component T, or null.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameExtension
{
	public static T RecursiveFindType<T>(this Transform root, string name) where T : Component
	{
		Transform found = root.RecursiveFindObject(name);
		return found != null ? found.GetComponent<T>() : null;
	}

	public static Transform RecursiveFindObject(this Transform root, string name)
	{
		foreach(Transform child in root)
		{
			if(child.name == name) return child;
			Transform found = child.RecursiveFindObject(name);
			if(found != null) return found;
		}
		return null;
	}

	public static T Random<T>(this List<T> list)
	{
		return Utils.Random(list);
	}
}
