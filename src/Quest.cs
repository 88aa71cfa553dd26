/*
 * Holds a quest's current step, where a null step means the quest is finished, and saves it per
 * character as the step's path below the quest object. Next ends the old step, begins the new one
 * and saves. Load restores the step in Start. Availability depends on every required quest being
 * finished and on the player's level.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[AddComponentMenu ("Quest/Quest")]
public class Quest : MonoBehaviour
{
	public Step step;
	public string title;
	public int requiredLevel;
	public int order;
	public HashSet<string> mobs = new HashSet<string>();
	public bool NPC = true;
	public Quest[] requiredQuests = new Quest[0];
	
	/// <summary>
	/// The path is relative to this quest and excludes its own name, e.g. "Stage2/Talk". The step
	/// must sit below this transform, since the walk stops only on reaching it.
	/// </summary>
	string GetStepPath(Step step)
	{
		StringBuilder builder = new StringBuilder ();
		Transform t = step.transform;
		bool first = true;
		while ( t != transform)
		{
			if (!first)
			{
				builder.Insert(0, "/");
			}
			builder.Insert(0, t.gameObject.name);
			first = false;
			t = t.parent;
		}
		return builder.ToString();
	}
	
	public void Save ()
	{
		if (step == null)
		{
			CharPrefs.Current().SetString ("Quest " + gameObject.name, string.Empty);
		}
		else
		{
			CharPrefs.Current().SetString ("Quest " + gameObject.name, GetStepPath (step));
		}
	}
	
	public string GetTitle()
	{
		return Language.Get(title, "Quests", this);	
	}
	
	public void Load ()
	{
		if (!CharPrefs.Current().HasKey ("Quest " + gameObject.name))
		{
			return;
		}
		string path = CharPrefs.Current().GetString ("Quest " + gameObject.name);
		// An empty stored path means the quest was saved as completed.
		if (path == null || path == string.Empty)
		{
			step = null;
		}
		else
		{
			Transform t = transform.Find (path);
			// An unknown path keeps the step set in the inspector or by PlatformQuestStep.
			if (t != null)
			{
				step = t.GetComponent<Step> ();
			}
		}
	}

	public bool IsCompleted()
	{
		return step == null;	
	}
	
	public void Begin()
	{
		if (step != null)
		{
			step.BeginStep();
		}
	}
	
	public void Next(Step next)
	{
		// The old step is ended only on an actual change, so an action that keeps the same step
		// leaves it running. The current step must not be null when next differs.
		if (next != step)
		{
			step.EndStep ();
		}
		Step old = step;
		step = next;
		if (old != step  && step != null)
		{
			step.BeginStep ();
		}
		Save();
	}

	public bool IsAvailabel()
	{
		Experience exp = GameObject.FindGameObjectWithTag ("Player").GetComponent<Experience>();

		foreach (Quest q in requiredQuests)
		{
			if (!q.IsCompleted())
			{
				return false;
			}
		}
		// Fails when the player's level is below requiredLevel, e.g. level 4 against requiredLevel
		// 5.
		return  !IsCompleted () && !(requiredLevel > exp.curLvl);
	}
	
	public void OnKilled (string mob)
	{
		// DontRequireReceiver lets steps without an OnKilled handler ignore the message.
		step.SendMessage("OnKilled", mob, SendMessageOptions.DontRequireReceiver);	
	}
	
	public void Start()
	{
		Load ();
	}
}
