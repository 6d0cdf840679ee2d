// Stand-in for ControlFreak2.CF2Input (Control Freak 2 touch input): hands on to UnityEngine.Input, scaling axes by the active rig's axis config.
using UnityEngine;

namespace ControlFreak2
{
    public static class CF2Input
    {
        public static InputRig activeRig { get; set; }
        public static bool GetKeyDown(KeyCode key) => Input.GetKeyDown(key);
        public static bool GetKeyUp(KeyCode key) => Input.GetKeyUp(key);
        public static float GetAxis(string name) => Input.GetAxis(name) * Scale(name);

        static float Scale(string name)
        {
            int id = -1;
            var axis = activeRig != null ? activeRig.GetAxisConfig(name, ref id) : null;
            return axis != null ? axis.scale : 1f;
        }
    }
}
