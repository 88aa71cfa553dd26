/*
 * Counts placements of required blocks on the terrain world, matching both block type name and
 * data value, and caps each count at its total. The step subscribes to the world's
 * BlockPlacedEvent in BeginStep and unsubscribes in EndStep or on a successful Complete.
 * OnReloadWorld repeats that pair so the handler follows the world the loader now holds. Counts
 * live only in memory, as nothing in this class saves them.
 */
using UnityEngine;
using System;
using System.Text;
using Blocksters.Terrain.chunk;
using Blocksters.MathLib;

[AddComponentMenu ("Quest/Place Step")]
public class PlaceStep : Step
{
	[Serializable]
    public class RequiredBlock
    {
        public string name;
        public int data;
        public int total;
		public int completed;
    }

	public TerrainLoader terrain;
    public RequiredBlock[] requiredBlock = new RequiredBlock[0];
	public bool autoTransition;
		
	/// <summary>
	/// True between BeginStep and EndStep, so OnReloadWorld re-subscribes only while the step is
	/// running.
	/// </summary>
	private bool stepActivated;
	
	public override bool IsCompleted()
	{
		foreach (RequiredBlock block in requiredBlock)
		{
			if (block.completed < block.total)
			{
				return false;
			}
		}
		return true;
	}
	
	public override string summary()
    {
		StringBuilder builder = new StringBuilder();
		
		foreach (RequiredBlock block in requiredBlock)
		{
			if (block.total <= block.completed)
			{
				string format = Language.Get("Place_Complete", "Quests");
				builder.AppendFormat(format, Language.Get(block.name), block.completed, block.total);
			}
			else
			{
				string format = Language.Get("Place_Incomplete", "Quests");
				builder.AppendFormat(format, Language.Get(block.name), block.completed, block.total);
			}
			builder.Append("\n");
		}
		
		return builder.ToString();
    }
	
	void NotifyUpdate(RequiredBlock bl)
	{
		StringBuilder builder = new StringBuilder();
		
		if (bl.total == bl.completed)
		{
			builder.AppendFormat("{0}: [00FF00]{1}/{2}", bl.name, bl.completed, bl.total);
		}
		else
		{
			builder.AppendFormat("{0}: [FF0000]{1}/{2}", bl.name, bl.completed, bl.total);
		}
		Hint (builder.ToString());
	}
	
	public override bool Complete ()
	{
		if (!IsCompleted())
		{
			return false;
		}
		
		var world = terrain.world;		
		world.BlockPlacedEvent -= OnBlockPlaced;
		return true;
	}
	
	public void OnBlockPlaced(Vector3i coord, Block block)
	{
		Debug.Log("Block " + block.type.name + " was placed");
		foreach (RequiredBlock bl in requiredBlock)
		{
			// The data value must match exactly; unlike the loot step, there is no wildcard here.
			if (bl.name == block.type.name && bl.data == block.data)
			{
				bl.completed++;
				// Placements beyond the total are clamped back and produce no hint or
				// notification.
				if (bl.completed > bl.total)
				{
					bl.completed = bl.total;
				}
				else
				{
					NotifyUpdate(bl);
					if (IsCompleted())
					{
						questManager.SendMessage("OnStepCompleted", this);				   
					}
				}
			}
		}
		
		// Runs after the loop even if the placed block matched nothing. As a result, with
		// autoTransition, a finished step opens the quest panel on any placement until it is
		// completed.
		if (autoTransition && IsCompleted())
		{
			GameObject.FindWithTag("Quests").SendMessage("OnQuestButton");
		}				
	}
	
	public override void BeginStep ()
	{
		base.BeginStep ();
		
		stepActivated = true;
		var world = terrain.world;		
		world.BlockPlacedEvent += OnBlockPlaced;
	}
	
	public void OnReloadWorld()
	{
		if (stepActivated)
		{
			// EndStep runs first so the handler is not left attached twice to the same world.
			EndStep();
			BeginStep();
		}
	}
	
	public override void EndStep ()
	{
		base.EndStep ();
		stepActivated = false;
		var world = terrain.world;		
		world.BlockPlacedEvent -= OnBlockPlaced;
	}
}
