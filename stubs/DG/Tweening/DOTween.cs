// Stand-in for DOTween (DG.Tweening): the tween runner. Tweens advance once a frame through a hidden
// behaviour that the engine's frame loop updates, as DOTween's own [DOTween] object does.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static Runner runner;

        /// <summary>Creates the runner object; tweens created before Init create it themselves.</summary>
        public static void Init()
        {
            if (runner != null) return;
            var go = new GameObject("[DOTween]");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }

        internal static void Add(Tween t)
        {
            Init();
            active.Add(t);
        }

        internal static void Tick()
        {
            foreach (var t in active.ToArray())
            {
                if (!t.active) { active.Remove(t); continue; }
                t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                if (!t.active) active.Remove(t);
            }
        }

        internal class Runner : MonoBehaviour
        {
            void Update() { Tick(); }

            void OnDestroy()
            {
                if (runner == this) runner = null;
                active.Clear();
            }
        }
    }
}
