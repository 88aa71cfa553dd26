using UnityEngine;

/// <summary>
/// Plays its thunder sound while enabled.
/// </summary>
public class Thunder : MonoBehaviour
{
	void OnEnable()
	{
		audio.Play();
	}

	void OnDisable()
	{
		audio.Stop();
	}
}
