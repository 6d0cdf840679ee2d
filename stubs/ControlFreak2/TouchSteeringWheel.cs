// Stand-in for ControlFreak2.TouchSteeringWheel (Control Freak 2 touch input): the on-screen steering wheel widget.
using UnityEngine;

namespace ControlFreak2
{
    public class TouchSteeringWheel : MonoBehaviour { }
}
