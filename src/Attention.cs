using UnityEngine;

/// <summary>
/// Draws the eye to the quest button: its marker shows while this is enabled.
/// </summary>
public class Attention : MonoBehaviour
{
	public GameObject marker;

	void OnEnable()
	{
		marker.SetActive(true);
	}

	void OnDisable()
	{
		marker.SetActive(false);
	}
}
