using UnityEngine;

/// <summary>
/// A passenger. It waits at its spawner until the bus stands near it with the door open, walks to
/// the nearest door point and boards (GameplayEvent.PassengerOnBoard). On board it rides hidden in
/// the container of its destination city; there PrepareToLeaveBus takes it out at a stair point and
/// it walks away from the bus.
/// </summary>
public class PassengerAI : MonoBehaviour
{
	private enum State
	{
		Waiting, Boarding, OnBoard, Leaving
	}

	[SerializeField] private float walkSpeed = 2f;
	[SerializeField] private float boardingRange = 20f; // how far from a door point a waiting passenger notices the bus
	[SerializeField] private float arriveDistance = 0.3f;
	[SerializeField] private float leaveDistance = 4f; // how far the passenger walks away from the stairs
	[SerializeField] private GameObject actionTrigger; // the pickup spot a street spawner's last passenger puts beside the road

	public PassengerController passController;
	public PassengerSpawner passSpawner;

	private string _sourceCity;
	private string _destinationCity;
	private State _state = State.OnBoard; // a passenger loaded from the saved state is already on board
	private Transform _door;
	private Vector3 _leavePoint;

	public string SourceCity { get => _sourceCity; set => _sourceCity = value; }
	public string DestinationCity { get => _destinationCity; set => _destinationCity = value; }

	public void Initialize(PassengerController controller, PassengerSpawner spawner, string source, string destination, bool spawnActionTrigger)
	{
		passController = controller;
		passSpawner = spawner;
		_sourceCity = source;
		_destinationCity = destination;
		_state = State.Waiting;

		// The trigger keeps the prefab's position as its offset from the spawner.
		if (spawnActionTrigger && actionTrigger != null)
		{
			GameObject trigger = Instantiate(actionTrigger, spawner.transform);
			trigger.name = actionTrigger.name;
		}
	}

	void Update()
	{
		switch (_state)
		{
			case State.Waiting:
				if (passController != null && passController.targetBus != null && passController.IsBusDoorOpen() && !passController.IsBusMoving())
				{
					_door = NearestDoor();
					if (_door != null && Vector3.Distance(transform.position, _door.position) <= boardingRange)
						_state = State.Boarding;
				}
				break;

			case State.Boarding:
				// The bus leaving or closing its door stops the walk where it is.
				if (!passController.IsBusDoorOpen() || passController.IsBusMoving())
				{
					_state = State.Waiting;
					break;
				}
				if (WalkTo(_door.position))
					Board();
				break;

			case State.Leaving:
				if (WalkTo(_leavePoint))
				{
					// The next passenger in the queue steps out after this one.
					passController.DropPassengerOnQueue();
					Destroy(gameObject);
				}
				break;
		}
	}

	Transform NearestDoor()
	{
		Transform nearest = null;
		GameObject[] doors = { passController.frontBusDoor, passController.rearBusDoor };
		for (int i = 0; i < doors.Length; i++)
		{
			if (doors[i] == null)
				continue;
			if (nearest == null || Vector3.Distance(transform.position, doors[i].transform.position) < Vector3.Distance(transform.position, nearest.position))
				nearest = doors[i].transform;
		}
		return nearest;
	}

	/// <summary>
	/// Moves one frame towards the point, facing it; true once there.
	/// </summary>
	bool WalkTo(Vector3 point)
	{
		Vector3 direction = point - transform.position;
		direction.y = 0f;
		if (direction.sqrMagnitude > 0.0001f)
			transform.rotation = Quaternion.LookRotation(direction);

		transform.position = Vector3.MoveTowards(transform.position, point, walkSpeed * Time.deltaTime);
		return Vector3.Distance(transform.position, point) <= arriveDistance;
	}

	void Board()
	{
		_state = State.OnBoard;
		transform.SetParent(passController.containers[_destinationCity].transform);
		gameObject.SetActive(false);
		EventManager.TriggerEvent(new GameplayEvent.PassengerOnBoard(this, passSpawner));
	}

	/// <summary>
	/// Puts the passenger out at a stair point of the bus. remaining is the number still queued
	/// behind it: the passengers alternate between the front and the rear stairs.
	/// </summary>
	public void PrepareToLeaveBus(int remaining)
	{
		GameObject stairs = remaining % 2 == 1 && passController.rearBusStairs != null ? passController.rearBusStairs : passController.frontBusStairs;
		Transform bus = passController.targetBus.transform;

		transform.position = stairs.transform.position;
		// Away from the bus, on the side of the stairs.
		Vector3 side = Vector3.Dot(stairs.transform.position - bus.position, bus.right) >= 0f ? bus.right : -bus.right;
		_leavePoint = stairs.transform.position + side * leaveDistance;
		_state = State.Leaving;
		gameObject.SetActive(true);
	}
}
