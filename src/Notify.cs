using UnityEngine;

/// <summary>
/// The notification label; Notification shows a text on it in a colour.
/// </summary>
public class Notify : MonoBehaviour
{
	static UILabel label;

	void Awake()
	{
		label = GetComponent<UILabel>();
	}

	public static void Notification(string text, Color color)
	{
		label.color = color;
		label.text = text;
	}
}
