/*
 * Asset, created from the BusGame/TFAtlas menu, holding per-tree placement settings and the
 * material for a 4×4 tree atlas.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TFAtlas", menuName = "BusGame/TFAtlas")]
public class TFAtlas : ScriptableObject
{
    [System.Serializable]
    public struct TreeSettings
    {
        public float scale;
        public float shiftX;
        public float shiftY;
        public float u;
        public float v;
        public float u1;
        public float v1;
        public float width;
        public float height;
    }

    public TreeSettings[] settings;
    public Material atlasMaterial;

    /// <summary>
    /// Row-major with i outer: index 6 gives (1,2)·0.25 = (0.25,0.5). Indices outside 0–15 return
    /// zero.
    /// </summary>
    public Vector2 GetAtlasIndexShift(int treeIndex)
    {
        int currentIndex = 0;
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                if (currentIndex == treeIndex)
                {
                    return new Vector2(i, j)*0.25f;
                }
                currentIndex++;
            }
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Indices past the end get a default with scale 10 and zero shifts, UVs and size.
    /// </summary>
    public TreeSettings GetSettings(int index)
    {
        if (index < settings.Length)
        {
            return settings[index];
        }
        return new TreeSettings() {scale = 10, shiftX = 0, shiftY = 0};
    }
}
