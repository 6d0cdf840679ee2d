using UnityEngine;

/// <summary>
/// The pickup spot of a stop: a trigger beside a passenger spawner (the terminal's, or the one a
/// street passenger puts beside the road). When the player's bus comes to a stop inside it while
/// passengers wait at that spawner, it raises GameplayEvent.PickupArea; the passenger controller
/// then parks the bus on this object's position and rotation and opens the door.
/// </summary>
public class PickupAreaTrigger : MonoBehaviour
{
    private bool _busStopped;

    private void OnTriggerStay(Collider other)
    {
        PassengerController passengerController = GameController.Instance.passengerController;
        if (passengerController == null || !IsBus(other, passengerController))
            return;

        // Raised once each time the bus comes to a stop; moving again re-arms it.
        if (passengerController.IsBusMoving())
        {
            _busStopped = false;
            return;
        }

        if (!_busStopped)
        {
            _busStopped = true;
            PassengerSpawner spawner = GetComponentInParent<PassengerSpawner>();
            if (spawner != null && spawner.passengerList.Count > 0)
            {
                EventManager.TriggerEvent(new GameplayEvent.PickupArea(gameObject));
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        PassengerController passengerController = GameController.Instance.passengerController;
        if (passengerController != null && IsBus(other, passengerController))
            _busStopped = false;
    }

    /// <summary>
    /// The bus's body: its own trigger volumes (which reach beyond it) do not count.
    /// </summary>
    private bool IsBus(Collider other, PassengerController passengerController)
    {
        return !other.isTrigger && other.attachedRigidbody != null && other.attachedRigidbody.gameObject == passengerController.targetBus;
    }
}
