// Stand-in for UnityEngine.Physics (engine not rebuilt): only where a job needs it.
namespace UnityEngine
{
    public static partial class Physics
    {
        public static bool autoSimulation { get; set; } = true;
        public static void Simulate(float step) { if (autoSimulation) Step(step); }
        static partial void Step(float step);
    }
}
