using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Text = UnityEngine.UI.Text;

public static class GameObjectExtension
{
	/// <summary>
	/// Sets the layer on this object and every descendant, depth first, so a whole prefab renders
	/// and collides on one layer.
	/// </summary>
	public static void SetLayerRecursively(this GameObject obj, int layer)
	{
		obj.layer = layer;

		foreach (Transform child in obj.transform)
		{
			child.gameObject.SetLayerRecursively(layer);
		}
	}

	/// <summary>
	/// Depth-first search for a descendant whose name equals aName exactly; Transform.Find only
	/// checks direct children (or a slash path), so the stack walks each level. Returns null when
	/// nothing matches.
	/// </summary>
	public static Transform FindDeepChild(this Transform aParent, string aName)
	{
		var result = new Stack<Transform>();

		result.Push(aParent);

		// Redundant, but trigger faster to do this before running loop.
		if (aParent.name == aName)
			return aParent;

		// Seems redundant to have separate code here, but this optimizes the loop by removing this if check every iteration.
		while (result.Count > 0)
		{
			Transform next = result.Pop();

			Transform nextChild = next.Find(aName);

			if (nextChild != null)
				return nextChild;

			// Children are pushed in order, so the last child's subtree is searched first.
			foreach (Transform child in next)
			{
				result.Push(child);
			}
		}

		return null;
	}
	/// <summary>
	/// Like FindDeepChild, but also accepts any descendant whose name contains aName. An empty
	/// aName matches aParent itself.
	/// </summary>
	public static Transform FindDeepChildContains(this Transform aParent, string aName)
	{
		var result = new Stack<Transform>();
		
		result.Push(aParent);

		if (aParent.name.Contains(aName))
			return aParent;

		while (result.Count > 0)
		{
			Transform next = result.Pop();

			// Find still needs an exact name, so this catches exact matches before the substring
			// test below.
			Transform nextChild = next.Find(aName);

			if (nextChild != null)
				return nextChild;

			foreach (Transform child in next)
			{
				if (child.name.Contains(aName))
					return child;

				result.Push(child);
			}
		}

		return null;
	}
}
