/*
 * Stateless extension helpers that shorten common Unity chores, mostly by guarding calls against
 * null or destroyed objects and by returning edited copies of value types such as Color.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Util
{
    public static GameObject Clone(this GameObject source, bool forceSetActive = false)
    {
        GameObject go = Object.Instantiate(source);
        // The clone becomes a sibling of the source, and worldPositionStays false keeps its local
        // values instead of recomputing them to hold its world pose.
        go.transform.SetParent(source.transform.parent, false);

        // Lets a caller clone an inactive template and get an active copy; with false the clone
        // keeps the active state copied from the source.
        if (forceSetActive)
        {
            go.SetActive(true);
        }

        return go;
    }

    public static void DestroyIfNotNull(this Object o)
    {
        // Unity's overloaded null test also treats already destroyed objects as null, so calling
        // this again on a destroyed object does nothing.
        if (o != null)
        {
            Object.Destroy(o);
        }
    }

    public static void SetEnabledIfNotNull(this MeshRenderer mr, bool state)
    {
        if (mr != null)
        {
            mr.enabled = state;
        }
    }

    public static void SetActiveIfNotNull(this GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    public static void ToggleActiveIfNotNull(this GameObject go)
    {
        if (go != null)
        {
            // Flips activeSelf, the object's own flag, so an object that is hidden only because
            // its parent is inactive gets switched off, not on.
            go.SetActive(!go.activeSelf);
        }
    }

    public static void ToggleActiveIfNotNull(this Transform t)
    {
        if (t != null)
        {
            t.gameObject.SetActive(!t.gameObject.activeSelf);
        }
    }

    public static void SetActiveIfNotNull(this MonoBehaviour mb, bool state)
    {
        if (mb != null)
        {
            mb.gameObject.SetActive(state);
        }
    }

    public static void SetActiveIfNotNull(this Transform t, bool state)
    {
        if (t != null)
        {
            t.gameObject.SetActive(state);
        }
    }

    public static Color SetAlpha(this Color c, float a)
    {
        c.a = a;

        return c;
    }

    public static Color SetColor(this Color c, float r, float g, float b)
    {
        c.r = r;
        c.g = g;
        c.b = b;

        return c;
    }

    public static Vector3 Raycast(this Plane p, Ray ray)
    {
        float distance;
        // A miss, such as a ray parallel to the plane or pointing away from it, returns
        // Vector3.zero, which is the same value as a hit exactly at the origin.
        if (p.Raycast(ray, out distance))
        {
            return ray.GetPoint(distance);
        }

        return Vector3.zero;
    }

    public static Vector3 GetBoundsWorldSpaceCenter(this GameObject go)
    {
        // The default overload skips inactive renderers, so only active ones count; with none at
        // all, the object's pivot is returned.
        MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>();

        if (renderers.Length == 0)
        {
            return go.transform.position;
        }

        // Seeding with the first renderer's bounds avoids merging in an empty box at the origin.
        // Example: boxes 2 wide centred at x=0 and x=4 merge to span -1..5, giving centre 2.
        Bounds worldSpaceBounds = renderers[0].bounds;

        for (int i = 1; i < renderers.Length; i++)
            worldSpaceBounds.Encapsulate(renderers[i].bounds);

        return worldSpaceBounds.center;
    }

    /// <summary>
    /// проверка, что вектор не принимает значения float.NaN
    /// </summary>
    public static bool NotIsNaN(this Vector3 v)
    {
        return !(float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z));
    }

    public static bool NotIsNaN(this Quaternion v)
    {
        return !(float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z) || float.IsNaN(v.w));
    }

    public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null)
    {
        // A null comparer gives the default equality for T; a null source makes the HashSet
        // constructor throw.
        return new HashSet<T>(source, comparer);
    }
}
