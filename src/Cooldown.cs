using System.Collections;
using UnityEngine;

/// <summary>
/// Shows an icon on the indicator while something cools down.
/// </summary>
public class Cooldown : MonoBehaviour
{
	public UILabel indicator;

	public void AutoIndicator(float seconds, string iconName)
	{
		StartCoroutine(Show(seconds, iconName));
	}

	IEnumerator Show(float seconds, string iconName)
	{
		indicator.text = iconName;
		indicator.gameObject.SetActive(true);
		yield return new WaitForSeconds(seconds);
		indicator.gameObject.SetActive(false);
	}
}
