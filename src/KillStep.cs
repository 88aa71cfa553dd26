/*
 * Tracks kills per named target for a quest step and caps each count at its total. Progress is
 * kept in per-character prefs under keys built from the step's full scene path. It is loaded in
 * Start and written back on disable and destroy. When a count goes up, OnKilled shows a coloured
 * hint, and the kill that fills every total notifies the quest manager.
 */
using System;
using System.Text;
using UnityEngine;

[AddComponentMenu("Quest/Kill Step")]
public class KillStep : Step
{
	[Serializable]
	public class RequiredKill
	{	
		public string name;
		public int total;
		public int completed;
	}
	
	public RequiredKill[] kills = new RequiredKill[0];
	
	/// <summary>
	/// Builds the slash-separated path from the scene root down to this object. For example, a step
	/// named Step under Hunt under Quests gives "Quests/Hunt/Step", so steps with equal names in
	/// different quests get separate save keys.
	/// </summary>
	private string GetFullPath()
	{
		StringBuilder builder = new StringBuilder ();
		Transform t = transform;
		bool first = true;
		while (t != null)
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
	
	public void Save()
	{
		string path = GetFullPath ();
		foreach (RequiredKill kill in kills)
		{		
			CharPrefs.Current().SetInt(path + " " + kill.name,kill.completed);
		}
	}
	
	public void Load()
	{
		string path = GetFullPath ();
		foreach (RequiredKill kill in kills)
		{
			// The current count is the fallback, so a character without saved progress keeps the
			// inspector value.
			kill.completed = CharPrefs.Current().GetInt(path + " " + kill.name, kill.completed);
		}
	}
	
	public override void Start()
	{
		base.Start ();
		Load ();
	}
	
	void OnDisable()
	{
		Save ();
	}
	
	void OnDestroy()
	{
		Save ();
	}
	
	public override bool IsCompleted()
	{
		foreach (RequiredKill kill in kills)
		{
			if (kill.completed < kill.total)
			{
				return false;
			}
		}
		return true;
	}
	
	
	void NotifyUpdate(RequiredKill kill)
	{
		StringBuilder builder = new StringBuilder();
		
		if (kill.total == kill.completed)
		{
			builder.AppendFormat("{0}: [00FF00]{1}/{2}", kill.name, kill.completed, kill.total);
		}
		else
		{
			builder.AppendFormat("{0}: [FF0000]{1}/{2}", kill.name, kill.completed, kill.total);
		}
		Hint (builder.ToString());
	}
	
	public void OnKilled(string mob)
	{
		foreach (RequiredKill kill in kills)
		{
			if (kill.name == mob)
			{
				kill.completed++;
				// A kill past the total is clamped back without a hint or notification: total 3
				// goes from completed 3 to 4 and back to 3. Because of this the completion message
				// is sent only on the kill that reaches the total.
				if (kill.completed > kill.total)
				{
					kill.completed = kill.total;
				}
				else
				{
					NotifyUpdate(kill);
					if (IsCompleted())
					{
						questManager.SendMessage("OnStepCompleted", this);
					}
				}
			}
		}		
	}
	
	public override string summary ()
	{
		StringBuilder builder = new StringBuilder();
		foreach (RequiredKill kill in kills)
		{
			if (kill.total <= kill.completed)
			{
				string format = Language.Get("Kill_Complete", "Quests");
				builder.AppendFormat(format, Language.Get(kill.name), kill.completed, kill.total);
			}
			else
			{
				string format = Language.Get("Kill_Incomplete", "Quests");
				builder.AppendFormat(format, Language.Get(kill.name), kill.completed, kill.total);
			}
			builder.Append("\n");
		}

		return builder.ToString();
	}
}
