/*
 * Returns the assigned draggable panel to its start position when this object is clicked.
 */
using UnityEngine;

public class QuestResetScroll : MonoBehaviour
{
	public UIDraggablePanel dragPanel;

	void OnClick ()
	{
		dragPanel.ResetPosition();
	}
	
}
