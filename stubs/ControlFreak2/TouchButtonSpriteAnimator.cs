// Stand-in for ControlFreak2.TouchButtonSpriteAnimator (Control Freak 2 touch input): holds the sprite and colour a touch button shows.
using UnityEngine;

namespace ControlFreak2
{
    public class TouchButtonSpriteAnimator : MonoBehaviour
    {
        public Sprite sprite { get; private set; }
        public Color color { get; private set; } = Color.white;

        public void SetSprite(Sprite sprite) => this.sprite = sprite;
        public void SetColor(Color color) => this.color = color;
    }
}
