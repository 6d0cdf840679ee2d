using System;
using UnityEngine;

/// <summary>
/// A gate of a route section: where the bus leaves the section or enters it. position and
/// eulerAngles are the gate's pose, its portal facing into the section; activeEulerAngles is the
/// heading a bus placed at the gate takes. A road gate is named after the city its road leads to;
/// the city's bus station is the gate "S-01".
/// </summary>
[Serializable]
public class Gate
{
    public string id;
    public Vector3 position;
    public Vector3 eulerAngles;
    public Vector3 activeEulerAngles;
    /// <summary>Width of the road through the gate; 0 for a gate that is not on a road.</summary>
    public float roadWidth;
    /// <summary>Extra width beside the road that a bus placed at the gate keeps clear of.</summary>
    public float deadZone;
    /// <summary>The gate's object: its trigger colliders are what the bus reaches.</summary>
    public GameObject portal;
    /// <summary>The minimap shown when leaving the section through this gate.</summary>
    public string departureMapID;

    /// <summary>
    /// Closes the gate: its trigger colliders become solid, so the bus reaching it no longer passes
    /// through to another section.
    /// </summary>
    public void Close()
    {
        if (portal == null) return;

        foreach (Collider c in portal.GetComponentsInChildren<Collider>(true))
        {
            c.isTrigger = false;
        }
    }
}
