using UnityEngine;

/// <summary>
/// A component of the player's bus, off in the bus prefab; GameController turns it on when a
/// session starts outside a multiplayer room. It has no members.
/// </summary>
public class TriggerMonitor : MonoBehaviour
{
}
