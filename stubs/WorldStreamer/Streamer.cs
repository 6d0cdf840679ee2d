// Stand-in for the World Streamer asset's Streamer (scene tile streaming, not rebuilt here): it holds how far
// its loading has come; the scenes it would stream are not streamed.
using UnityEngine;

public class Streamer : MonoBehaviour
{
    /// <summary>Tiles still to load before the streamer counts as loaded.</summary>
    public int tilesToLoad;

    /// <summary>Tiles loaded so far.</summary>
    public int tilesLoaded;

    /// <summary>0 to 1; 1 once every tile is loaded (or there is none to load).</summary>
    public float LoadingProgress
    {
        get { return tilesToLoad > 0 ? Mathf.Clamp01((float)tilesLoaded / tilesToLoad) : 1f; }
    }
}
