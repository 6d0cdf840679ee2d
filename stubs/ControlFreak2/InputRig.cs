// Stand-in for ControlFreak2.InputRig (Control Freak 2 touch input): the rig's named axes; an enabled rig becomes CF2Input.activeRig.
using System.Collections.Generic;
using UnityEngine;

namespace ControlFreak2
{
    public class InputRig : MonoBehaviour
    {
        [System.Serializable]
        public class AxisConfig
        {
            public string name;
            public float scale = 1f;
        }

        public List<AxisConfig> axes = new List<AxisConfig>();

        void OnEnable() { if (CF2Input.activeRig == null) CF2Input.activeRig = this; }
        void OnDisable() { if (CF2Input.activeRig == this) CF2Input.activeRig = null; }

        public AxisConfig GetAxisConfig(string name, ref int cachedId)
        {
            if (cachedId >= 0 && cachedId < axes.Count && axes[cachedId] != null && axes[cachedId].name == name) return axes[cachedId];
            cachedId = axes.FindIndex(a => a != null && a.name == name);
            return cachedId >= 0 ? axes[cachedId] : null;
        }
    }
}
