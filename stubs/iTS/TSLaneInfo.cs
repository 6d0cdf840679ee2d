// Stand-in for the iTS traffic system's TSLaneInfo (a lane of the road network: its points in driving order;
// the traffic system is not rebuilt here).
using System;

[Serializable]
public class TSLaneInfo
{
    public TSPoints[] points = new TSPoints[0];
    /// <summary>Sideways offset (metres, + to the right of the driving direction) of the lane beside it that its
    /// cars overtake on; 0: no overtaking from this lane.</summary>
    public float overtakeOffset;
    /// <summary>Sideways offset of the roadside where its cars pull over (Melipir); 0: no roadside.</summary>
    public float melipirOffset;
}
