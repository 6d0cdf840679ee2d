using System;
using UnityEngine;

/// <summary>
/// One minimap: the square of the world it shows, centred on center with half its side size, and its
/// picture (a Resources path).
/// </summary>
[Serializable]
public class MinimapModel
{
    public string id;
    public Vector3 center;
    public float size;
    public string texture;
}
