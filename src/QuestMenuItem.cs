/*
 * Menu entry that, on click, resets the NPC scroll panel and then sends its action as OnAction to
 * the object tagged Quests.
 */
using UnityEngine;

public class QuestMenuItem : MonoBehaviour
{
	public Step.Action action;

	void OnClick ()
	{
		GameObject.FindWithTag("NPCScrollPanel").SendMessage("ResetPosition");
		
		GameObject.FindGameObjectWithTag("Quests").SendMessage("OnAction", action);
	}
}
