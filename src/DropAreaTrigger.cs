using UnityEngine;

/// <summary>
/// The drop spot of a city's terminal. When the player's bus comes to a stop inside it, it raises
/// GameplayEvent.DropArea; the passenger controller then parks the bus on this object's position
/// and rotation and lets out the passengers bound for this city. The dropped passengers are put
/// under this object's parent.
/// </summary>
public class DropAreaTrigger : MonoBehaviour
{
    public int areaIndex;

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
            EventManager.TriggerEvent(new GameplayEvent.DropArea(areaIndex, gameObject));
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
