using UnityEngine;
using VacuumShaders.TerrainToMesh;

/// <summary>
/// Unity messages on this component also run in edit mode.
/// </summary>
[ExecuteInEditMode]
public class TFAtlasRenderer : MonoBehaviour
{
}
