// Stand-in for RealisticEngineSound (Realistic Engine Sounds asset): holds the engine values the game sets; no sound is played.
using UnityEngine;

public class RealisticEngineSound : MonoBehaviour
{
    public float engineCurrentRPM;
    public float maxRPMLimit = 7000f;
    public bool gasPedalPressing;
    public bool isShifting;
}
