using UnityEngine;

/// <summary>
/// Marks the GreedyGame native-ad trigger on the player's bus: the BoxCollider on the same object is the
/// trigger box, which GameController sizes from the ad setting's radius when the bus spawns.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class GreedyNativeTrigger : MonoBehaviour
{
}
