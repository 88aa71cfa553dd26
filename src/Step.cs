using System;
using UnityEngine;

/// <summary>
/// A step of a quest: its story and the actions its buttons and menu offer. Used as it is for a
/// step that is only story and buttons; the task steps derive from it.
/// </summary>
[AddComponentMenu("Quest/Step")]
public class Step : MonoBehaviour
{
	[Serializable]
	public class Action
	{
		public string text;
		public bool accept;
		public bool verify;
		public bool execute;
		public bool close;
		public Step next;
		/// <summary>
		/// When set, the action is offered only while this quest is available.
		/// </summary>
		public Quest quest;

		public bool IsAvailabel()
		{
			return quest == null || quest.IsAvailabel();
		}
	}

	public string story;
	public Action[] buttons = new Action[0];
	public Action[] menu = new Action[0];
	public Step completeStep;

	protected QuestManager questManager;
	protected InventoryCollector inventory;

	/// <summary>
	/// Found in Awake, because QuestManager.Start already asks steps whether they are complete.
	/// </summary>
	void Awake()
	{
		questManager = GameObject.FindGameObjectWithTag("Quests").GetComponent<QuestManager>();
		inventory = GameObject.FindGameObjectWithTag("Inventory").GetComponent<InventoryCollector>();
	}

	public virtual void Start()
	{
	}

	public virtual void BeginStep()
	{
		questManager.SendMessage("OnStepInstruction", summary());
	}

	public virtual void EndStep()
	{
	}

	public virtual bool IsCompleted()
	{
		return true;
	}

	public virtual string summary()
	{
		return GetStory();
	}

	public virtual bool Complete()
	{
		return IsCompleted();
	}

	public string GetStory()
	{
		return Language.Get(story, "Quests", this);
	}

	public void Hint(string text)
	{
		questManager.SendMessage("OnStepUpdate", text);
	}
}
