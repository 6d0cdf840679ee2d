using UnityEngine;

/// <summary>
/// The lamps of a strobe accessory, in three colours: lamp 1, 2, 3, then 1 again and so on.
/// </summary>
public class Strobe : MonoBehaviour
{
    public Light[] lights;
    public Color defaultColor1 = Color.red;
    public Color defaultColor2 = Color.blue;
    public Color defaultColor3 = Color.white;

    public void SetColor(Color color1, Color color2, Color color3)
    {
        Color[] colors = { color1, color2, color3 };

        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].color = colors[i % colors.Length];
        }
    }

    public void SetDefaultColor()
    {
        SetColor(defaultColor1, defaultColor2, defaultColor3);
    }
}
