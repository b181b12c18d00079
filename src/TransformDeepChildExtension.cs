/*
 * Searches a transform's whole hierarchy, level by level, for the first object with a given name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enables FindDeepChild method on Transform component.
/// </summary>
public static class TransformDeepChildExtension
{
    // Breadth-first search
    public static Transform FindDeepChild(this Transform aParent, string aName)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(aParent);
        while (queue.Count > 0)
        {
            var c = queue.Dequeue();
            // The parent itself is tested first. Shallower matches win over deeper ones, and null
            // means nothing matched.
            if (c.name == aName)
                return c;
            foreach (Transform t in c)
                queue.Enqueue(t);
        }
        return null;
    }
}
