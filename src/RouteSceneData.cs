using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The data of one route section, on its object tagged "SceneData": the section's gates and spawn
/// points. The gates' portals are children of this object, whose kinematic rigidbody brings their
/// trigger messages here: the player's bus reaching one raises OnHit.
/// </summary>
public class RouteSceneData : MonoBehaviour
{
    public enum SceneType
    {
        /// <summary>Open country between the cities.</summary>
        GENERAL,
        CITY
    }

    public SceneType sceneType = SceneType.GENERAL;
    public List<Gate> gates = new List<Gate>();
    /// <summary>Id of the gate a route that starts in this section enters by (a city's station); empty for none.</summary>
    public string entryGate;
    public Transform[] multiplayerSpawnPos = new Transform[0];

    public event Action OnHit;

    /// <summary>
    /// Takes each gate's pose from its portal: the gate's position, its orientation and the heading
    /// of a bus placed there, facing into the section.
    /// </summary>
    public void Initialize()
    {
        foreach (Gate gate in gates)
        {
            if (gate.portal != null)
            {
                gate.position = gate.portal.transform.position;
                gate.eulerAngles = gate.portal.transform.eulerAngles;
                gate.activeEulerAngles = gate.eulerAngles;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only the bus's solid colliders count; its own trigger boxes reach farther than the bus.
        if (other.isTrigger) return;

        GameObject bus = GameController.Instance != null ? GameController.Instance.playerBus : null;
        if (bus != null && other.transform.IsChildOf(bus.transform))
        {
            if (OnHit != null)
            {
                OnHit();
            }
        }
    }

    /// <summary>
    /// The road gate nearest to the target; gates off the road (no portal or no road width) are left
    /// out.
    /// </summary>
    public Gate GetNearestGate(Transform target)
    {
        Gate nearest = null;
        float best = float.MaxValue;
        foreach (Gate gate in gates)
        {
            if (gate.portal == null || gate.roadWidth <= 0) continue;

            float d = Vector3.Distance(gate.position, target.position);
            if (d < best)
            {
                best = d;
                nearest = gate;
            }
        }
        return nearest;
    }

    /// <summary>
    /// The gate a route that starts in this section enters by; null when the section has none.
    /// </summary>
    public Gate GetEntryGate()
    {
        return string.IsNullOrEmpty(entryGate) ? null : GetGate(entryGate);
    }

    /// <summary>
    /// The gate by which the road from the given city enters this section (the gate named after that
    /// city); null when no road of this section leads there.
    /// </summary>
    public Gate GetEntryGate(string city)
    {
        return GetGate(city);
    }

    public Gate GetGate(string id)
    {
        return gates.Find(g => g.id == id);
    }

    public List<Gate> GetGateExcept(List<string> ids)
    {
        return gates.FindAll(g => !ids.Contains(g.id));
    }

    /// <summary>
    /// The orientation turned half round about the axis: a gate's inward heading becomes the heading
    /// of a bus leaving through it.
    /// </summary>
    public Vector3 Turn180(Vector3 eulerAngles, Vector3 axis)
    {
        return (Quaternion.AngleAxis(180f, axis) * Quaternion.Euler(eulerAngles)).eulerAngles;
    }
}
