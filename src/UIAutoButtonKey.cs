using UnityEngine;

/// <summary>
/// Gives the keyboard or controller focus to this entry when it is enabled.
/// </summary>
public class UIAutoButtonKey : MonoBehaviour
{
	public bool defaultSelected;

	void OnEnable()
	{
		if (defaultSelected)
		{
			UICamera.selectedObject = gameObject;
		}
	}
}
