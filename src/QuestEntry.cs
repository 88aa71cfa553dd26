/*
 * Fills a quest list entry with the localised quest title and the summary of its current step; the
 * quest must still have a step.
 */
using UnityEngine;

public class QuestEntry : MonoBehaviour 
{
	public UILabel title;
	public UILabel description;
	
	void Start () {
	
	}
	
	public void ShowQuest(Quest quest)
	{
		title.text = quest.GetTitle();
		Step step = quest.step;
		description.text = step.summary();
	}
}
