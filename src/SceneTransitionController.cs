using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves on from the start-up scene: LoadMain loads the title scene.
/// </summary>
public class SceneTransitionController : MonoBehaviour
{
    public string mainSceneName = "Main";

    public void LoadMain()
    {
        SceneManager.LoadSceneAsync(mainSceneName);
    }
}
