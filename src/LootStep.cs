/*
 * Completes a quest step once the inventory holds enough of each required item, reading counts
 * live from the inventory instead of keeping its own. While the step is active it listens to the
 * inventory collector's OnCollect event. That event drives progress hints and, with
 * autoTransition, opens the quest panel once everything is gathered. Complete unsubscribes and,
 * when consume is set, removes the required amounts from the inventory.
 */
using UnityEngine;
using System.Text;
using System;

[AddComponentMenu("Quest/Loot Step")]
public class LootStep : Step
{
	[Serializable]
	public class RequiredLoot
	{	
		public string loot;
		public int data;
		public int total;
		public string paramName;		
	}
	
	public bool autoTransition;
	public bool consume = true;
	public InventoryCollector collector;
	public RequiredLoot[] requiredLoot = new RequiredLoot[0];
		
	public override bool IsCompleted()
	{
		foreach (RequiredLoot loot in requiredLoot)
		{
			if (inventory.Count(loot.loot, loot.data) < loot.total)
			{
				return false;
			}
		}
		return true;
	}
	
	public override string summary()
    {
		StringBuilder builder = new StringBuilder();
		foreach (RequiredLoot loot in requiredLoot)
		{
			int current = inventory.Count(loot.loot, loot.data);

			// The displayed count is capped at the total, so surplus items never show as, say,
			// 7/5.
			if (current > loot.total)
			{
				current = loot.total;
			}
			string name = Language.Get(loot.loot);
			// With a paramName, the localised item name is itself a format string whose {0}
			// receives the localised parameter.
			if (loot.paramName != null)
			{
				name = string.Format(name, Language.Get(loot.paramName));
			}
			
			if (current < loot.total)
			{
				string format = Language.Get("Collect_Incomplete", "Quests");
				builder.AppendFormat(format, name, current, loot.total);
			}
			else
			{
				string format = Language.Get("Collect_Complete", "Quests");
				builder.AppendFormat(format, name, current, loot.total);							
			}
			builder.Append("\n");
		}
		
		return builder.ToString();
    }
	
	public void OnItemCollected(InvGameItem loot)
	{		
		Debug.Log("Collecting to inventory " + inventory + " loot " + loot);
		
		// Counted once, for the collected item's own name and data, before any requirement is
		// matched.
		int havePieces = inventory.Count(loot.baseItem.name, loot.data);
		foreach (RequiredLoot req in requiredLoot)
		{
			if (req.loot == loot.baseItem.name)
			{
				// A requirement data of -1 matches any data value of the item.
				if (req.data == loot.data || req.data == -1)
				{
					
					// Hints stop once more than the total is held: total 5 shows up to 5/5 and
					// stays silent at 6.
					if (havePieces <= req.total)
					{
						string name = Language.Get(req.loot);
						if (req.paramName != null)
						{
							name = string.Format(name, Language.Get(req.paramName));
						}
						
						string info =  String.Format("{0}: {1}/{2}", name, havePieces, req.total);
						Hint(info);
					}					
				}
			}
		}
		
		if (autoTransition && IsCompleted())
		{
			// Sends OnQuestButton to the object tagged Quests, as if the player had pressed the
			// quest button.
			GameObject.FindWithTag("Quests").SendMessage("OnQuestButton");
		}
	}
	
	public override void BeginStep()
	{
		base.BeginStep();
		// When no collector was assigned, it is looked up through the object tagged Inventory,
		// which must carry an InventoryCollector.
		if (collector == null)
		{
			var inventoryObj = GameObject.FindGameObjectWithTag("Inventory");
			collector = inventoryObj.GetComponent<InventoryCollector>();		
		}				
		collector.OnCollect += OnItemCollected;
	}
		
	public override void EndStep()
	{
		base.EndStep();
		if (collector == null)
		{
			var inventoryObj = GameObject.FindGameObjectWithTag("Inventory");
			collector = inventoryObj.GetComponent<InventoryCollector>();		
		}				
		// Removing a handler that is no longer subscribed, for example after Complete already
		// removed it, leaves the event unchanged.
		collector.OnCollect -= OnItemCollected;
	}
	
	public override bool Complete ()
	{
		if (!IsCompleted())
		{
			return false;
		}
		
		if (collector != null)
		{
			collector.OnCollect -= OnItemCollected;
		}
		
		// Without consume, the items stay in the inventory.
		if (!consume)
		{
			return true;
		}
		
		foreach (RequiredLoot loot in requiredLoot)
		{
			inventory.Remove(loot.loot, loot.data, loot.total);
		}
		return true;
	}
}
