/// <summary>
/// The player's textures (liveries) kept for the session; GameController makes it on first use.
/// </summary>
public class PlayerTextureCache
{
}
