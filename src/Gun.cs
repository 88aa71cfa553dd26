using System.Collections;
using UnityEngine;

/// <summary>
/// While the gun reloads its reload object shows.
/// </summary>
public class Gun : MonoBehaviour
{
	public GameObject reload;

	public void ReloadGun(float seconds)
	{
		StartCoroutine(Reload(seconds));
	}

	IEnumerator Reload(float seconds)
	{
		reload.SetActive(true);
		yield return new WaitForSeconds(seconds);
		reload.SetActive(false);
	}
}
