/*
 * Shows a smoothed frame time and frame rate in the top-left corner, with text sized relative to
 * the screen height.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    float deltaTime = 0.0f;

    public int Fontsize = 2;
    public Color TextColor = Color.white;

    void Update()
    {
        // Each frame moves the average 10% toward the latest frame time, which smooths the
        // readout.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 30);
        style.alignment = TextAnchor.UpperLeft;
        // With Fontsize 2 on a 1080-pixel-high screen, this gives 1080 * 2 / 30 = 72.
        style.fontSize = h * Fontsize / 30;
        style.normal.textColor = TextColor;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;

        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
