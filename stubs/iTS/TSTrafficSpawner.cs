// Stand-in for the iTS traffic system's TSTrafficSpawner (spawns traffic cars on the lanes of its manager; the
// traffic system is not rebuilt here): it holds the manager it works on.
using UnityEngine;

public class TSTrafficSpawner : MonoBehaviour
{
    public TSMainManager manager;
}
