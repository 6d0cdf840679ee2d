/*
 * Once per second, InvokeRepeating samples the EVP controller's speed, converts m/s to km/h and
 * multiplies by speedMarkup, or by 1.3 without a GameController. It keeps the highest value seen
 * and a running mean that starts at the first sample above 1.
 */
using UnityEngine;

public class BusSpeedAnalyzer : MonoBehaviour
{
	private EVP.VehicleController vController;

	private bool started;

	private float averageSpeed;

	private float maxSpeed;

	private int counter = 1;

	public float AverageSpeed
	{
		get
		{
			return this.averageSpeed;
		}
	}

	public float MaxSpeed
	{
		get
		{
			return this.maxSpeed;
		}
	}

	private void Start()
	{
		this.vController = base.GetComponent<EVP.VehicleController>();
		base.InvokeRepeating("AnalyzeSpeed", 1f, 1f);
		Debug.Log("Drive to begin average speed calculation.");
	}

	private void Update()
	{
	}

	private void AnalyzeSpeed()
	{
		float speed = this.vController.speed;
		if (GameController.Instance != null)
		{
			speed = speed * 3.6f * GameController.Instance.speedMarkup;
		}
		else
		{
			speed = speed * 3.6f * 1.3f;
		}
		if (speed > this.maxSpeed)
		{
			this.maxSpeed = speed;
		}
		if (speed <= 1f)
		{
			// After averaging has started, slow samples count as zero and pull the mean down.
			speed = 0f;
		}
		else
		{
			this.started = true;
		}
		if (!this.started)
		{
			return;
		}
		// counter starts at 1, giving an incremental mean; for example, samples 40 and then 20
		// give 40, then (40*1+20)/2 = 30.
		this.averageSpeed = (this.averageSpeed * (this.counter - 1) + speed) / this.counter;
		this.counter++;
	}
}
