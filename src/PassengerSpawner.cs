/*
 * Places passenger prefabs at random points inside the spawner's BoxCollider and tracks them in
 * passengerList. The count-based Spawn takes the source city from the nearest non-in-between track
 * at or before the current track index. It draws each destination from the game mode's passenger
 * quotas and saves the destinations in the PassengerController's passengerSpawnerState, keyed by
 * track index plus scene name. The list-based Spawn replays such a saved list without touching
 * quotas or state. On a Street spawner, the flag passed to Initialize is true only for the final
 * loop index.
 */
using System.Collections.Generic;
using UnityEngine;

public class PassengerSpawner : MonoBehaviour
{
    public enum Type
    {
        Station, Street
    }

    /// <summary>
    /// Needs at least one prefab. With an empty array, Random.Range(0, 0) returns 0 and the index
    /// throws.
    /// </summary>
    [SerializeField] protected GameObject[] passengerPrefabs;
    /// <summary>
    /// Radius GetSpawnPosition checks around each candidate point for colliders on detectLayers.
    /// </summary>
    [SerializeField] protected float minDistPassengers;
    [SerializeField] protected LayerMask detectLayers;
    /// <summary>
    /// Gate ids this spawner serves; Contains matches them exactly.
    /// </summary>
    public string[] gates;
    public Type spawnLocation;
    public List<PassengerAI> passengerList;

    public void Spawn(int amount, PassengerController pc)
    {
        Vector3 spawnPos = Vector3.zero;
        bool shouldSpawnActionTrigger = false;

        //Find source city from which passenger will arrive
        string srcCity = string.Empty;
        List<MapMenu.MapTrack> tracks = GameController.Instance.sceneController.CurrentTracks;
        int curIndex = GameController.Instance.sceneController.TrackIndex;

        // Walks back from the current track to the last real city. If no track up to curIndex
        // qualifies, srcCity stays string.Empty.
        for (int i = curIndex; i >= 0; i--)
        {
            if (!tracks[i].IsInBetween)
            {
                srcCity = tracks[i].Name;
                break;
            }
        }

        PassengerSpawnerInfo passengerSpawnerInfo = null;
        for (int i = 0; i < amount; i++)
        {
            // The flag goes only to index amount - 1. If the loop breaks earlier on empty quota,
            // no passenger gets it.
            if (spawnLocation == Type.Street && i == amount - 1)
                shouldSpawnActionTrigger = true;

            //Check if such request is possible
            string destCity = GetDestinationCity(srcCity);
            // Stops spawning once no destination from srcCity has quota left; the passengers
            // already placed are still saved below.
            if (string.IsNullOrEmpty(destCity))
                break;

            //Prepare passenger
            int randomIndex = Random.Range(0, passengerPrefabs.Length);

            spawnPos = GetSpawnPosition(spawnPos);
            var passenger = Instantiate(passengerPrefabs[randomIndex], spawnPos, transform.rotation);
            passenger.name = passengerPrefabs[randomIndex].name;
            passenger.transform.SetParent(transform);
            passenger.GetComponent<PassengerAI>().Initialize(pc, this, srcCity, destCity, shouldSpawnActionTrigger);
            // PassengerAI is fetched twice from the same instance, once to initialise it and once
            // to register it.
            passengerList.Add(passenger.GetComponent<PassengerAI>());

            // One info per call: the first destination creates it under this spawner's name, and
            // later ones are appended to it.
            if (passengerSpawnerInfo == null)
                passengerSpawnerInfo = new PassengerSpawnerInfo(name, destCity);
            else
                passengerSpawnerInfo.passengerDestinations.Add(destCity);
        }

        //Passenger spawn state is persisted
        if (passengerSpawnerInfo == null)
            return;

        List<PassengerSpawnerInfo> passengerSpawnerList = null;
        // Example key: track index 3 in a scene named X gives "3X". SetupSpawners builds the same
        // key to decide whether to replay.
        string key = string.Concat(curIndex, GameController.Instance.sceneController.CurrentScene.Name);
        // Appends rather than replaces, so several spawners in one scene and track share a list,
        // with entries told apart by spawner name.
        if (pc.passengerSpawnerState.TryGetValue(key, out passengerSpawnerList))
        {
            passengerSpawnerList.Add(passengerSpawnerInfo);
        }
        else
        {
            pc.passengerSpawnerState.Add(key, new List<PassengerSpawnerInfo>() { passengerSpawnerInfo });
        }
    }

    /// <summary>
    /// Recreates saved passengers. Quotas and passengerSpawnerState are left as they are, so a
    /// replay records nothing again.
    /// </summary>
    public void Spawn(List<string> destinations, PassengerController pc)
    {
        Vector3 spawnPos = Vector3.zero;
        bool shouldSpawnActionTrigger = false;

        //Find source city from which passenger will arrive
        string srcCity = string.Empty;
        List<MapMenu.MapTrack> tracks = GameController.Instance.sceneController.CurrentTracks;
        int curIndex = GameController.Instance.sceneController.TrackIndex;

        for (int i = curIndex; i >= 0; i--)
        {
            if (!tracks[i].IsInBetween)
            {
                srcCity = tracks[i].Name;
                break;
            }
        }

        for (int i = 0; i < destinations.Count; i++)
        {
            if (spawnLocation == Type.Street && i == destinations.Count - 1)
                shouldSpawnActionTrigger = true;

            string destCity = destinations[i];

            //Prepare passenger
            int randomIndex = Random.Range(0, passengerPrefabs.Length);

            spawnPos = GetSpawnPosition(spawnPos);
            var passenger = Instantiate(passengerPrefabs[randomIndex], spawnPos, transform.rotation);
            passenger.name = passengerPrefabs[randomIndex].name;
            passenger.transform.SetParent(transform);
            passenger.GetComponent<PassengerAI>().Initialize(pc, this, srcCity, destCity, shouldSpawnActionTrigger);
            passengerList.Add(passenger.GetComponent<PassengerAI>());
        }
    }

    /// <summary>
    /// Takes the first entry for srcCity that has currentAmount left and decrements it in the
    /// shared game-mode data, so repeated calls drain entries in array order. Returns null when no
    /// entry for srcCity has quota left.
    /// </summary>
    private string GetDestinationCity(string srcCity)
    {
        JsonDatabase.PassengerDestination[] destinations = GameController.Instance.gameMode.LastPassengerData.passengerDestination;
        for (int i = 0; i < destinations.Length; i++)
        {
            if (destinations[i].source == srcCity && destinations[i].currentAmount > 0)
            {
                destinations[i].currentAmount--;
                return destinations[i].destination;
            }
        }
        return null;
    }

    Vector3 GetSpawnPosition(Vector3 prevPos, int tries = 0)
    {
        // Center and size are local to this transform. The formula gives center*2 + r*size with r
        // in [-1, 1], and halving it gives center + r*size/2, anywhere within the box's x and z
        // extent. Example: center.x 0, size.x 4, r 0.5 gives 2, then 1 after halving.
        BoxCollider bounds = GetComponent<BoxCollider>();
        Vector3 spawnPos = new Vector3(bounds.center.x * 2f + Random.Range(-1f, 1f) * bounds.size.x, 0,
            bounds.center.z * 2f + Random.Range(-1f, 1f) * bounds.size.z);

        float x = transform.TransformPoint(spawnPos * 0.5f).x;
        // Uses the world-space bottom of the box as the height, whatever the local point was.
        float y = bounds.bounds.min.y;
        float z = transform.TransformPoint(spawnPos * 0.5f).z;

        Vector3 point = new Vector3(x, y, z);

        // Draws a fresh random point until none of detectLayers lies within minDistPassengers; in an
        // area too crowded for that, the point of the 100th redraw is taken.
        Collider[] nearby = Physics.OverlapSphere(point, minDistPassengers, detectLayers);
        if (nearby.Length > 0 && tries < 100)
            return GetSpawnPosition(prevPos, tries + 1);

        return point;
    }

    /// <summary>
    /// Removes the passenger and returns how many remain. A passenger not in the list leaves the
    /// count unchanged.
    /// </summary>
    public int CountPassengerAfterBoarded(PassengerAI passenger)
    {
        passengerList.Remove(passenger);
        return passengerList.Count;
    }

    public void RemovePassengerFromList(PassengerAI passenger)
    {
        if (passengerList.Count > 0)
        {
            passengerList.Remove(passenger);
        }
    }

    /// <summary>
    /// Exact, case-sensitive comparison. An empty gates array matches no gate.
    /// </summary>
    public bool Contains(string gateID)
    {
        foreach(string allowedGate in gates)
        {
            if (allowedGate == gateID)
                return true;
        }
        return false;
    }
}
