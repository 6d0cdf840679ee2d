/*
 * Per-wheel record of the last downforce and wheel bump time.
 */
namespace BusSimulator.CustomEVP
{
	public class WheelAudioData
	{
		public float lastDownforce;

		public float lastWheelBumpTime;
	}
}
