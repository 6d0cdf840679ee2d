// Stand-in for UnityEngine.Physics's simulation switch (engine not rebuilt): Simulate runs one physics step
// (Physics.Simulation.cs) while autoSimulation is on.
namespace UnityEngine
{
    public static partial class Physics
    {
        public static bool autoSimulation { get; set; } = true;
        public static void Simulate(float step) { if (autoSimulation) Step(step); }
        static partial void Step(float step);
    }
}
