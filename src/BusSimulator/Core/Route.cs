/*
 * Serializable description of a route between two cities and their bus stations, with distance,
 * maximum travel duration, map name and status. The constructor sets every string field empty, the
 * numbers to zero and the status to Available.
 */
using UnityEngine;
using System;

namespace BusSimulator.Core
{
    [Serializable]
    public class Route
    {
        public string id;
        public string sourceCity;
        public string destinationCity;
        public string sourceBusStation;
        public string destinationBusStation;
        public float distance;
        public int maxTravelDuration;
        public string mapName;
        public Status routeStatus;
        /// <summary>
        /// A readonly instance field rather than a const, so it exists on each object and cannot
        /// change after construction.
        /// </summary>
        public readonly string ROUTE_MAP_PATH = "Route/Maps/";

        public enum Status
        {
            Unavailable,
            Available,
            Corrupted
        }

        public Route()
        {
            id = string.Empty;
            sourceCity = string.Empty;
            destinationCity = string.Empty;
            sourceBusStation = string.Empty;
            destinationBusStation = string.Empty;
            distance = 0f;
            maxTravelDuration = 0;
            mapName = string.Empty;
            routeStatus = Status.Available;
        }
    }
}
