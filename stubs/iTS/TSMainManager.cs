// Stand-in for the iTS traffic system's TSMainManager (the road network of a scene: its lanes, indexed by
// lane number; the traffic system is not rebuilt here).
using UnityEngine;

public class TSMainManager : MonoBehaviour
{
    public TSLaneInfo[] lanes = new TSLaneInfo[0];
}
