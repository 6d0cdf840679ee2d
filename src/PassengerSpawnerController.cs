/*
 * Sets up passengers after each SceneLoaded event, listening from Awake until OnDestroy. In career
 * mode, scenes other than the destination city get spawners, and the destination city has every
 * found spawner deactivated. The drop area is turned off at the source city and at terminals
 * already visited. Any other mode turns off the drop area and all spawners. SetupSpawners sorts
 * the spawners serving the last visited gate into one station spawner and a list of street
 * spawners. It then either replays the destinations saved for this track index and scene, or
 * spreads a fresh per-city share over the station spawner and a random subset of street spawners.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using BusSimulator.Core;
using static MapMenu;

public class PassengerSpawnerController : MonoBehaviour
{
    /// <summary>
    /// Internal.
    /// </summary>
    PassengerController passengerController;

    /// <summary>
    /// Found anew on every scene load; FindObjectsOfType returns only active objects.
    /// </summary>
    PassengerSpawner[] spawners;
    /// <summary>
    /// If several station spawners serve the gate, the last one found is kept.
    /// </summary>
    PassengerSpawner stationSpawner;
    /// <summary>
    /// Filled by SetupSpawners and not cleared here, so entries stay across calls on this instance.
    /// </summary>
    List<PassengerSpawner> streetSpawners = new List<PassengerSpawner>();
    /// <summary>
    /// Batch bounds: street spawners draw 2 to 4 and the station draws 3 to 5, because
    /// Random.Range's int maximum is exclusive.
    /// </summary>
    int minPassengerSpawned = 2, maxPassengerSpawned = 4;

    /// <summary>
    /// Serialized Fields.
    /// </summary>
    [SerializeField] private GameObject dropArea;

    private void Awake()
    {
        // Initialize then runs on every scene load while this object exists; OnDestroy removes the
        // listener.
        EventManager.AddListener<GameplayEvent.SceneLoaded>(Initialize);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<GameplayEvent.SceneLoaded>(Initialize);
    }

    private void Initialize(GameplayEvent.SceneLoaded e)
    {
        spawners = FindObjectsOfType<PassengerSpawner>();

        if (GameController.Instance.gameMode == BusSimulator.Modules.GameMode.CAREER_MODE)
        {
            passengerController = FindObjectOfType<PassengerController>();
            RouteSceneData routeSceneData = GameObject.FindWithTag("SceneData").GetComponent<RouteSceneData>();

            //Setup passenger spawners
            if (GameController.Instance.sceneController.CurrentScene != GameController.Instance.sceneController.DestinationCity)
            {
                SetupSpawners();
            }

            //No passenger spawning for destination
            if (GameController.Instance.sceneController.CurrentScene == GameController.Instance.sceneController.DestinationCity)
            {
                HidePassengerSpawners(spawners);
            }

            //No drop area at origin city and at already visited terminals
            if (GameController.Instance.sceneController.CurrentScene == GameController.Instance.sceneController.SourceCity
                || passengerController.visitedCityTerminals.Contains(GameController.Instance.sceneController.CurrentScene.Name))
            {
                if (dropArea != null)
                {
                    dropArea.SetActive(false);
                }
            }
        }
        //Deactivate passenger spawner for roadtrip game mode
        else
        {
            if (dropArea != null)
            {
                dropArea.SetActive(false);
            }
            HidePassengerSpawners(spawners);
        }
    }

    private void HidePassengerSpawners(PassengerSpawner[] spawners)
    {
        for (int i = 0; i < spawners.Length; i++)
        {
            spawners[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the passenger spawner list and spawn passengers
    /// </summary>
    public void SetupSpawners()
    {
        for (int i = 0; i < spawners.Length; i++)
        {
            // A spawner is sorted only if its gates include the id of the last visited gate.
            if (spawners[i].Contains(GameController.Instance.sceneController.GateVisited.GetLastVisited(true).id))
            {
                if (spawners[i].spawnLocation == PassengerSpawner.Type.Station)
                {
                    stationSpawner = spawners[i];
                }
                else
                {
                    streetSpawners.Add(spawners[i]);
                }
            }
        }

        string srcCity = string.Empty;
        List<MapMenu.MapTrack> tracks = GameController.Instance.sceneController.CurrentTracks;
        int curIndex = GameController.Instance.sceneController.TrackIndex;

        // Same backward walk as PassengerSpawner.Spawn, so both sides agree on the source city.
        for (int i = curIndex; i >= 0; i--)
        {
            if (!tracks[i].IsInBetween)
            {
                srcCity = tracks[i].Name;
                break;
            }
        }

        //Find all cities with non-zero passengers
        List<MapMenu.MapTrack > playerTracks = new List<MapMenu.MapTrack>(GameController.Instance.playerTracks);
        // Position of the source city in the player's route. If it is absent this is -1, and
        // GetNextCityIndex then scans from index 0.
        int srcCityIndex = playerTracks.FindIndex(c => c.Name == srcCity);
        // First non-in-between track after the source, or -1 if there is none.
        int nextCityIndex = GetNextCityIndex(srcCityIndex, playerTracks);

        //Remove out of bound city from tracks
        for(int i = playerTracks.Count - 1; i >= 0; i--)
        {
            if (i < srcCityIndex || i > nextCityIndex || playerTracks[i].AreaType == AreaType.TOLL)
            {
                playerTracks.RemoveAt(i);
            }
        }

        // Every kept track except the source counts, in-between ones included, so the example
        // above gives 2.
        int destinationCount = playerTracks.Count - 1;

        //Evenly divides passsenger into corresponding cities
        int totalPassengerFromCurrentCity = GetTotalPassengerFrom(srcCity);

        // Rounded up: 7 passengers over 2 destinations gives 4 each. An emptied list makes
        // destinationCount -1, so 7 gives -7 and SpawnPassenger returns at once.
        int passengerPerCity =  Mathf.CeilToInt((float) totalPassengerFromCurrentCity / destinationCount);

        List<PassengerSpawnerInfo> passengerSpawnerState = null;
        // Same key format that PassengerSpawner.Spawn saves under. An existing entry means this
        // track and scene were already populated, so the saved destinations are replayed instead.
        string key = string.Concat(curIndex, GameController.Instance.sceneController.CurrentScene.Name);
        if (passengerController.passengerSpawnerState.TryGetValue(key, out passengerSpawnerState))
        {
            for (int i = 0; i < spawners.Length; i++)
            {
                PassengerSpawner passengerSpawner = spawners[i];
                if (passengerSpawner.Contains(GameController.Instance.sceneController.GateVisited.GetLastVisited(true).id))
                {
                    foreach (PassengerSpawnerInfo passengerSpawnerInfo in passengerSpawnerState)
                    {
                        if (passengerSpawner.name == passengerSpawnerInfo.name)
                        {
                            // For a saved station spawner with no passengers, the first
                            // BoxCollider on it or its children has its GameObject turned off.
                            if (passengerSpawner.spawnLocation == PassengerSpawner.Type.Station && passengerSpawnerInfo.passengerDestinations.Count <= 0)
                            {
                                passengerSpawner.GetComponentInChildren<BoxCollider>().gameObject.SetActive(false);
                            }

                            passengerSpawner.Spawn(passengerSpawnerInfo.passengerDestinations, passengerController);
                            // Only the first saved entry with a matching name is replayed for each
                            // spawner.
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            SpawnPassenger(passengerPerCity);
        }
    }

    /// <summary>
    /// Sums amount, not currentAmount, over every entry from the city, so quota already drawn
    /// elsewhere still counts.
    /// </summary>
    private int GetTotalPassengerFrom(string city)
    {
        int total = 0;
        JsonDatabase.PassengerDestination[] destinations = GameController.Instance.gameMode.LastPassengerData.passengerDestination;
        for (int i = 0; i < destinations.Length; i++)
        {
            if (destinations[i].source == city)
            {
                total += destinations[i].amount;
            }
        }

        return total;
    }

    private int GetNextCityIndex(int srcCityIndex, List<MapMenu.MapTrack> tracks)
    {
        for (int i = srcCityIndex + 1; i < tracks.Count; i++)
        {
            if (!tracks[i].IsInBetween)
                return i;
        }

        return -1;
    }

    private void SpawnPassenger(int passengerPerTrack)
    {
        if (passengerPerTrack <= 0)
            return;

        // Example: 7 per track asks ChooseSet for ceil(7 / 2) = 4 street spawners.
        int spawnerCount = Mathf.CeilToInt((float)passengerPerTrack / minPassengerSpawned);
        PassengerSpawner[] passengerSpawners = ChooseSet(spawnerCount);

        int totalPassenger = passengerPerTrack;
        if (stationSpawner != null)
        {
            // Continuing the example, a station draw of 5 leaves 2. If the draw exceeds
            // passengerPerTrack, the total goes negative and no street spawner runs.
            int stationPassenger = Random.Range(minPassengerSpawned + 1, maxPassengerSpawned + 2);
            stationSpawner.Spawn(stationPassenger, passengerController);
            totalPassenger -= stationPassenger;
        }

        // Stops once the share is used up or ChooseSet has run out of spawners.
        for (int i = 0; totalPassenger > 0 && passengerSpawners.Length > i; i++)
        {
            int randomPassenger = Random.Range(minPassengerSpawned, maxPassengerSpawned + 1);

            // A street draw of 3 against 2 remaining spawns 2, and the total then drops to -1,
            // ending the loop.
            if (randomPassenger > totalPassenger)
                passengerSpawners[i].Spawn(totalPassenger, passengerController);
            else
                passengerSpawners[i].Spawn(randomPassenger, passengerController);

            totalPassenger -= randomPassenger;
        }
    }


    /// <summary>
    /// Chooses set of spawners based on the required amaount.
    /// </summary>
    /// <param name="numRequired">Total number of spawners.</param>
    /// <returns></returns>
    PassengerSpawner[] ChooseSet(int numRequired)
    {
        List<PassengerSpawner> chosenSpawners = new List<PassengerSpawner>();   //make a list to store chosen spawners.
        int toBeChosen = numRequired;

        // Selection sampling from the end of the list: each spawner is taken with chance remaining
        // / left. Once the remainder equals the spawners left, the chance is 1, so exactly
        // numRequired are picked when that many exist. If numRequired exceeds the count, all are
        // taken. Example: 1 of 3 gives chances 1/3, then 1/2, then 1.
        for (int len = streetSpawners.Count; len > 0; len--)
        {
            float probability = (float)toBeChosen / len;
            if (Random.value <= probability)
            {
                toBeChosen--;
                chosenSpawners.Add(streetSpawners[len - 1]);

                if (toBeChosen == 0)
                    break;
            }
        }

        return chosenSpawners.ToArray();
    }
}
