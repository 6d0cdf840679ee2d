/*
 * Test helper that, on gameplay events, switches a list of building objects and a traffic vehicle
 * container between active and inactive. Listeners are registered in Awake. The container can be
 * set in the inspector or replaced by the object carried in the spawner-initialized event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace BusSimulator.Test
{
	public class SceneTestingTool : MonoBehaviour
	{
		public GameObject VehicleSpawner;
		public List<GameObject> Buildings = new List<GameObject> ();
		bool buildingToggle;
		bool itsToggle;

		void Awake ()
		{
			EventManager.AddListener<GameplayEvent.ToggleBuildings> ( OnToggleBuilding );
			EventManager.AddListener<GameplayEvent.ToggleITS> ( OnToggleITS );
			EventManager.AddListener<GameplayEvent.TSTrafficSpawnerInitialized> ( OnTSTrafficSpawnerInitialized );
		}

		void Update ()
		{
		}

		void OnToggleBuilding ( GameplayEvent.ToggleBuildings eve )
		{

			// When buildingToggle is true the buildings are hidden. The first event hides them all
			// and the next shows them again.
			if(buildingToggle)
			{
				buildingToggle = false;
				for (int i = 0; i < Buildings.Count; i++)
				{
					Buildings[i].SetActive(true);
				}
			}
			else
			{
				buildingToggle = true;
				for (int i = 0; i < Buildings.Count; i++)
				{
					Buildings[i].SetActive(false);
				}
			}
		
		}

		void OnToggleITS ( GameplayEvent.ToggleITS eve )
		{
			if(itsToggle)
			{
				itsToggle = false;
				VehicleSpawner.SetActive(true);
			}
			else
			{
				itsToggle = true;
				VehicleSpawner.SetActive(false);
			}
		
		}

		void OnTSTrafficSpawnerInitialized ( GameplayEvent.TSTrafficSpawnerInitialized eve )
		{
			// Later ITS toggles act on this container, so a toggle that arrives before this event
			// uses the inspector value.
			VehicleSpawner = eve.TrafficCarsContainer;
		}
	}
}
