using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TestSceneLoadingController : MonoBehaviour
{
    public Text SceneName;

    private void Start()
    {
        // A scene loaded again brings a copy again; the one kept from before goes on alone.
        if (FindObjectsOfType<TestSceneLoadingController>().Length > 1)
        {
            Destroy(gameObject);
            return;
        }

        // The sceneLoaded of this object's own scene came before Start.
        SceneName.text = gameObject.scene.name;
        // Kept across scene loads so the handler can go on showing each newly loaded scene's name.
        DontDestroyOnLoad(this.gameObject);
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        SceneName.text = scene.name;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void GCCollect()
    {
        System.GC.Collect();
    }//GCCollect

    public void UnloadUnusedAssets()
    {
        Resources.UnloadUnusedAssets();
    }//UnloadUnusedAssets

    public void DoCameraFadeOut()
    {
        // Fade target 1 is used for fading out and 0 for fading in; both call CameraFadeAdd first.
        CameraFade.Instance.CameraFadeAdd();
        CameraFade.Instance.CameraFadeTo(1);
    }//DoCameraFadeOut

    public void DoCameraFadeIn()
    {
        CameraFade.Instance.CameraFadeAdd();
        CameraFade.Instance.CameraFadeTo(0);
    }//DoCameraFadeIn

}
