using UnityEngine;

/// <summary>
/// Hands the traffic spawner the road network (iTS manager) of the section that is loaded, and takes it
/// back before the section unloads.
/// </summary>
public class TrafficController : MonoBehaviour
{
    public TSTrafficSpawner trafficSpawner;

    public void GetiTSManager()
    {
        TSMainManager manager = FindObjectOfType<TSMainManager>();

        if (trafficSpawner != null)
        {
            trafficSpawner.manager = manager;
            trafficSpawner.enabled = manager != null;
        }
    }

    public void DropiTSManager()
    {
        if (trafficSpawner != null)
        {
            trafficSpawner.enabled = false;
            trafficSpawner.manager = null;
        }
    }
}
