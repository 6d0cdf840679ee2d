using UnityEngine;

/// <summary>
/// The pose the bus is put back to when it has to be restored (a copy, so later moves of the source do
/// not change it). Empty, it is at the origin.
/// </summary>
public class RestorePoint
{
    public class Pose
    {
        public Vector3 position;
        public Vector3 eulerAngles;
    }

    Pose _pose = new Pose();

    public void Set(Transform source)
    {
        _pose = new Pose { position = source.position, eulerAngles = source.eulerAngles };
    }

    public Pose Get()
    {
        return _pose;
    }
}
