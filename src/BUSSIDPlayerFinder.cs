using UnityEngine;

/// <summary>
/// On the player's bus: finds the traffic lane the bus drives on (the lane of the section's road network
/// with a point nearest to the bus, within maxDistance), so traffic can tell whether the bus is in its
/// lane. laneFound is -1 off every lane.
/// </summary>
public class BUSSIDPlayerFinder : MonoBehaviour
{
    public int laneFound = -1;
    public float maxDistance = 6f;
    /// <summary>Seconds between two searches.</summary>
    public float searchInterval = 0.5f;

    float _nextSearch;

    void Update()
    {
        if (Time.time < _nextSearch) return;
        _nextSearch = Time.time + searchInterval;

        laneFound = FindLane(FindObjectOfType<TSMainManager>());
    }

    int FindLane(TSMainManager manager)
    {
        if (manager == null) return -1;

        int lane = -1;
        float best = maxDistance;
        for (int i = 0; i < manager.lanes.Length; i++)
        {
            foreach (TSPoints p in manager.lanes[i].points)
            {
                float d = Vector3.Distance(p.point, transform.position);
                if (d <= best)
                {
                    best = d;
                    lane = i;
                }
            }
        }
        return lane;
    }
}
