using UnityEngine;

/// <summary>
/// The body of a traffic car (the child that holds its collider and model). It knows its car, which
/// BUSSIDTrafficCar hands it at start (SetParent), and makes the car brake when something runs into it.
/// </summary>
public class AIBody : MonoBehaviour
{
    private BUSSIDTrafficCar _car;

    public void SetParent(BUSSIDTrafficCar car)
    {
        _car = car;
    }

    private void OnCollisionEnter(Collision collision)
    {
        _car.ForceBrake();
    }
}
