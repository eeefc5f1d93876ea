using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers on Transform.
/// </summary>
public static class TransformExtensions
{
	/// <summary>
	/// Finds a child by name anywhere below this transform, nearest levels first.
	/// </summary>
	public static Transform FindDeepChild(this Transform parent, string name)
	{
		Queue<Transform> queue = new Queue<Transform>();
		queue.Enqueue(parent);
		while (queue.Count > 0)
		{
			Transform current = queue.Dequeue();
			foreach (Transform child in current)
			{
				if (child.name == name)
				{
					return child;
				}
				queue.Enqueue(child);
			}
		}
		return null;
	}
}
