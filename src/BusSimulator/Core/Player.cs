using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace BusSimulator.Core
{
    /// <summary>
    /// The local player: the selected bus, cash, owned items, fitted accessories and settings.
    /// A new Player loads what SaveToPlayerPref stored last; without a saved player the first bus
    /// of the database is selected.
    /// </summary>
    [Serializable]
    public class Player
    {
        /// <summary>
        /// The player's choices for one bus.
        /// </summary>
        [Serializable]
        public class BusPreference
        {
            public string busID;
            public float driverHPosAdj;
        }

        [Serializable]
        public class BusPreferences
        {
            public List<BusPreference> preferences = new List<BusPreference>();

            /// <summary>
            /// The preferences of a bus; a bus without any gets a new entry with the defaults.
            /// </summary>
            public BusPreference Get(string busID)
            {
                BusPreference preference = preferences.Find(p => p.busID == busID);
                if (preference == null)
                {
                    preference = new BusPreference { busID = busID };
                    preferences.Add(preference);
                }
                return preference;
            }
        }

        /// <summary>
        /// The custom liveries, at most one a bus.
        /// </summary>
        [Serializable]
        public class CustomLivery
        {
            public List<BusLiveryModel> liveries = new List<BusLiveryModel>();

            /// <summary>
            /// The bus's custom livery, or null when it has none.
            /// </summary>
            public BusLiveryModel GetLivery(string busID)
            {
                return liveries.Find(l => l.busID == busID);
            }
        }

        [Serializable]
        public class Settings
        {
            public CustomLivery customLivery = new CustomLivery();
            public BusPreferences busPreferences = new BusPreferences();
            public bool leftRearView = true;
            public bool rightRearView = true;
        }

        const string PREF_KEY = "PlayerData";

        public string selectedBusID;
        public int cash;
        public List<ItemInstance> inventory = new List<ItemInstance>();
        public BusAccessoryData busAccessory;
        public Settings settings = new Settings();

        public Player()
        {
            string json = PlayerPrefs.GetString(PREF_KEY);
            if (!string.IsNullOrEmpty(json))
            {
                JsonUtility.FromJsonOverwrite(json, this);
            }

            if (string.IsNullOrEmpty(selectedBusID))
            {
                Bus[] buses = Database.GetAllBus();
                if (buses.Length > 0)
                {
                    selectedBusID = buses[0].id;
                }
            }
        }

        public void SaveToPlayerPref()
        {
            PlayerPrefs.SetString(PREF_KEY, JsonUtility.ToJson(this));
            PlayerPrefs.Save();
        }
    }
}
