using UnityEngine;

/// <summary>
/// Every minimap of the game, loaded from Resources "Minimap/MinimapData".
/// </summary>
public class MinimapData : ScriptableObject
{
    public MinimapModel[] minimaps = new MinimapModel[0];

    /// <summary>
    /// The minimap with the id; null when there is none.
    /// </summary>
    public MinimapModel getMinimap(string id)
    {
        foreach (MinimapModel m in minimaps)
        {
            if (m.id == id)
            {
                return m;
            }
        }
        return null;
    }
}
