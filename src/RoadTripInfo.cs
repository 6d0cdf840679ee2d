/*
 * Counts passengers per ordered city pair on a road trip. The constructor adds a zero count for
 * each pair whose source comes later in routes than its destination, and stores the world map's
 * shortest path between the two. TripDetail defines no equality, so keys compare by reference and
 * GetDictKey finds them with a linear scan. RecordPassengerData increments the matching pair and
 * ignores pairs it cannot find.
 */
using System.Collections.Generic;

public class RoadTripInfo
{
    public Dictionary<TripDetail, int> passengerLookup;

    public RoadTripInfo(string[] routes)
    {
        passengerLookup = new Dictionary<TripDetail, int>();

        // Example: routes A, B, C add C to B, C to A and B to A. A single route adds nothing.
        for (int i = routes.Length - 1; i > 0; i--)
        {
            for(int j = i - 1; j >= 0; j--)
            {
                passengerLookup.Add(new TripDetail(routes[i], routes[j], 
                    GameController.Instance.database.worldMap.shortest_path(routes[i], routes[j]).ToArray()), 
                    0);
            }
        }
    }

    public TripDetail GetDictKey(string source, string destination)
    {
        foreach(TripDetail detail in passengerLookup.Keys)
        {
            if (detail.sourceCity == source && detail.destinationCity == destination)
            {
                return detail;
            }
        }
        return null;
    }

    public void RecordPassengerData(PassengerAI passenger)
    {
        TripDetail tripDetail = GetDictKey(passenger.SourceCity, passenger.DestinationCity);
        if (tripDetail != null)
        {
            // Indexing with the exact key object returned by GetDictKey is what lets the
            // reference-compared lookup succeed.
            passengerLookup[tripDetail]++;
        }
    }
}
public class TripDetail
{
    public string sourceCity;
    public string destinationCity;
    public string[] routePassed;

    public TripDetail(string sourceCity, string destinationCity, string[] routePassed)
    {
        this.sourceCity = sourceCity;
        this.destinationCity = destinationCity;
        this.routePassed = routePassed;
    }
}
