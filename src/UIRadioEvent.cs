using UnityEngine;

/// <summary>
/// Beside a UICheckbox: when it is checked, sends functionName with value to eventReceiver.
/// </summary>
public class UIRadioEvent : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName;
	public string value;

	void OnActivate(bool isChecked)
	{
		if (isChecked)
		{
			eventReceiver.SendMessage(functionName, value);
		}
	}
}
