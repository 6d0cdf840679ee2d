/*
 * Serializable operator data: id, name, bus ids and per-route fare, revenue cut and unlock cost.
 * routeInfoLookup stays empty until InitRouteInfo builds it from routeInfo.
 */
using System;
using System.Collections.Generic;

namespace BusSimulator.Core
{
    [Serializable]
    public class BusOperator
    {
        [Serializable]
        public class RouteInfo
        {
            public string routeID;
            public int fare;
            public int revenueCut;
            public int unlockCost;
        }
        public string id;
        public string name;
        public string[] busIds;
        public RouteInfo[] routeInfo;

        public Dictionary<string, RouteInfo> routeInfoLookup = new Dictionary<string, RouteInfo>();

        public BusOperator()
        {
            id = string.Empty;
            name = string.Empty;
        }

        public void InitRouteInfo()
        {
            routeInfoLookup.Clear();
            foreach (var item in routeInfo)
            {
                // Add throws on a duplicate or null routeID; the Clear above lets the lookup be
                // rebuilt.
                routeInfoLookup.Add(item.routeID, item);
            }
        }
    }
}
