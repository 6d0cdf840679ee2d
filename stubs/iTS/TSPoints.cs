// Stand-in for the iTS traffic system's TSPoints (a point of a lane; the traffic system is not rebuilt here).
using System;
using UnityEngine;

[Serializable]
public class TSPoints
{
    public Vector3 point;
}
