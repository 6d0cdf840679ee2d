/*
 * Turns a button into a scene loader. Its child Text shows this GameObject's name, and a click
 * loads the scene with that name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TestSceneLoadingBtn : MonoBehaviour
{

    void Start()
    {
        Text txt = GetComponentInChildren<Text>();
        txt.text = gameObject.name;

        Button btn = GetComponentInChildren<Button>();
        btn.onClick.AddListener(() =>
        {
            SceneManager.LoadScene(txt.text);
        });
    }
}
