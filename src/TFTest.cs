/*
 * Swaps which of two object arrays is active, once two frames after startup and again on each
 * on-screen button press.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class TFTest : MonoBehaviour
{
	public bool useTf = false;
	public GameObject[] regularModels;
	public GameObject[] tfModels;

	private IEnumerator Start()
	{
		yield return null;
		yield return null;

		// Toggle flips useTf before applying it, so an inspector value of false ends startup with
		// tfModels active and regularModels hidden.
		Toggle();
	}

	private void OnGUI()
	{
		// Toggle trees
		if (GUI.Button(new Rect(0, 80, 200, 30), "Switch trees"))
		{
			Toggle();
		}
	}

	private void Toggle()
	{
		useTf = !useTf;
		foreach (var model in regularModels)
		{
			model.SetActive(!useTf);
		}

		foreach (var model in tfModels)
		{
			model.SetActive(useTf);
		}
	}
}
