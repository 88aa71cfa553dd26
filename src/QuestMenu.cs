/*
 * Rebuilds a vertical list of menu entries for a step's actions by cloning a template under this
 * transform, one per available action. Each entry is labelled with its localised text and carries
 * its action for the click handler.
 */
using System;
using UnityEngine;

public class QuestMenu: MonoBehaviour
{
	public GameObject template;
	public UIWidget background;
	
	public void Start ()
	{
		
	}
	
	public int maxItemCount = 8;
	public float spacing = 1.2f;
	public int padding = 10;
	
	public void ClearList()
	{
		var currentList = transform;
		for (int i = 0; i < currentList.childCount; i++)
		{
			// Destroy takes effect after the current frame's update, so the child count stays
			// steady while this loop runs.
			Destroy(currentList.GetChild(i).gameObject);
		}
	}
	
		
	public void ShowMenu(Step.Action[] actions)
	{
		ClearList();
		var go = transform;
		
		// Counts only shown items, so skipped actions leave no gaps in the layout.
		int i = 0;
		foreach (Step.Action item in actions)
		{
			if (!item.IsAvailabel())
			{
				continue;
			}
		
			var cop = Instantiate(template) as GameObject;
			var cot = cop.transform;
			cot.parent = go;
			// With the defaults, padding 10 and spacing 1.2, item 0 sits at (10.6, -10.6) and item
			// 1 at (10.6, -11.8).
			cot.localPosition = new Vector3(padding + 0.5f * spacing, -padding - (i + 0.5f)*spacing, 0);
			// Parenting keeps the clone's world transform, so local rotation and scale are reset
			// to fit the menu.
			cot.localRotation = Quaternion.identity;
			cot.localScale = Vector3.one;
			var label = cop.GetComponentInChildren<UILabel>();
			string text = Language.Get(item.text, "Quests", this);
			if (text == null)
			{
				text = item.text;
				Debug.LogWarning("No translation for key " + item.text);				
			}
			label.text = text;
			var mcomp = cop.GetComponent<QuestMenuItem>();			
			mcomp.action = item;
			i++;
 		}
	}
}
