using UnityEngine;

/// <summary>
/// The cities whose licence plates the traffic of the current section carries: the section's own city
/// (empty between cities) and the cities before and after it on the route, with their distances in
/// sections (0 when there is none).
/// </summary>
public class LicensePlateSetter : MonoBehaviour
{
    public string prevCity;
    public string currentCity;
    public string nextCity;
    public int distanceToPrev;
    public int distanceToNext;

    public void SetupLicensePlates(string prev, string current, string next, int distPrev, int distNext)
    {
        prevCity = prev;
        currentCity = current;
        nextCity = next;
        distanceToPrev = distPrev;
        distanceToNext = distNext;
    }
}
