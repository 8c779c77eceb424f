/*
 * Small shared helpers: random picks through UnityEngine.Random, case-insensitive enum parsing, a
 * direct-child lookup by name and a reparenting shortcut. None of them keeps state.
 */
using UnityEngine;

public static class GameUtil
{
    public static T GetRandomFrom<T>(params T[] items)
    {
        // The int overload excludes the maximum, so the index runs from 0 to Length - 1.
        return items[Random.Range(0, items.Length)];
    }

    public static float RandomRange(float min, float max)
    {
        // The float overload can return either bound.
        return Random.Range(min, max);
    }

    public static T ToEnum<T>(this string value)
    {
        // Ignores case, so "hard" parses as Hard. An unknown name throws ArgumentException.
        return (T)System.Enum.Parse(typeof(T), value, true);
    }

    /// <summary>
    /// The direct child with that name, or null.
    /// </summary>
    public static GameObject GetChild(this GameObject parent, string name)
    {
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            Transform child = parent.transform.GetChild(i);
            // When several children share the name, the first in sibling order wins.
            if (child.name == name)
            {
                return child.gameObject;
            }
        }

        return null;
    }

    public static void SetParent(this GameObject child, Transform parent)
    {
        // The one-argument SetParent keeps the world position.
        child.transform.SetParent(parent);
    }
}
