/*
 * Runs the quest flow: restores the active quest list from character prefs, routes kills and NPC
 * button actions to quests, and drives the dialog UI. The quest field holds the quest whose dialog
 * was opened last, and OnAction, OnQuestAction1 and OnQuestAction2 act on it, so OnNPCQuest must
 * run before them. An action may accept the quest, complete and advance its step, and drop
 * finished quests. It then closes to game mode or redraws the dialog, and saves the active list as
 * comma-joined paths.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;

public class QuestManager : MonoBehaviour
{
	public UILabel hints;
	public TouchControl control;
	public UIWidget questButton;
	public GameObject questButtonObj;
	public GameObject completeQuestEffect;
	public Transform player;
	public Attention attention;
	public GameObject inventory;
	public UILabel QuestTitle;
	public UILabel QuestContent;
	public UIQuestsStorage questList;
	public QuestMenu questMenu;
	public Quest quest;
	public GameObject ActionButton1;
	public GameObject ActionButton2;
	public List<Quest> activeQuests = new List<Quest>();

	/// <summary>
	/// Quests keyed by GameObject name, filled from objects tagged "quest" and read through the
	/// string indexer.
	/// </summary>
	Dictionary<string, Quest> questIndex = new Dictionary<string, Quest>();

	
	List<Quest> LoadActiveQuests ()
	{		
		// For a character with nothing saved, the inspector list is kept as it is and the first
		// entry's dialog opens at once, so that list must not be empty.
		if (!CharPrefs.Current().HasKey ("Active Quests")) {
			Quest firstQuest = activeQuests [0];
			if (firstQuest.step != null) {
				OnNPCQuest (firstQuest);
			}
			return activeQuests;
		}
		List<Quest> result = new List<Quest> ();
		string questNames = CharPrefs.Current().GetString ("Active Quests");
		Debug.Log ("Quest names " + questNames);
		foreach (string name in questNames.Split(','))
		{
			// Each saved entry is a path below this manager, as written by GetQuestPath. Missing
			// objects and quests whose step is now null are skipped.
			var t = transform.Find (name);
			if (t != null)
			{
				Quest quest = t.GetComponent<Quest> ();
				if (quest.step != null)
				{
					result.Add (quest);
				}
			}
		}
		return result;
	}
	
	void IndexQuests ()
	{
		var quests = GameObject.FindGameObjectsWithTag ("quest");
		foreach (var gameObject in quests)
		{
			// Dictionary.Add throws on a repeated key, so tagged quest objects need distinct
			// names.
			questIndex.Add (gameObject.name, gameObject.GetComponent<Quest> ());
		}
	}
	
	string GetQuestPath (Quest quest)
	{
		StringBuilder builder = new StringBuilder ();
		Transform t = quest.transform;
		bool first = true;
		while (t != transform) {
			if (!first) {
				builder.Insert (0, "/");
			}
			builder.Insert (0, t.gameObject.name);
			first = false;
			t = t.parent;
		}
		return builder.ToString ();
	}

	void SaveActiveQuests ()
	{
		string[] questPaths = new string[activeQuests.Count];
		for (int i = 0; i < activeQuests.Count; i++) {
			questPaths [i] = GetQuestPath (activeQuests [i]);
		}
		// For example, quests at Main/Q1 and Side/Q2 are stored as "Main/Q1,Side/Q2", so quest
		// object names must not contain commas.
		string path = String.Join (",", questPaths);
		Debug.Log ("Saving quest names " + path);
		CharPrefs.Current().SetString ("Active Quests", path);
	}
	
	public void GetKilled (string name)
	{
		foreach (Quest quest  in activeQuests)
		{
			quest.OnKilled (name);
		}		
	}
	
	public void OnStepCompleted(Step step)
	{
		// Lights the attention indicator whichever step finished; OnQuestButton turns it off
		// again.
		attention.enabled = true;
	}
		
	public void OnAction (Step.Action action)
	{
		Debug.Log ("Executing action " + action.text);
		// Accepting adds the quest only once, even if an accept action is pressed again.
		if (action.accept && !activeQuests.Contains (quest)) {
			activeQuests.Add (quest);
		}		
		// A verify action on an unfinished step returns to game mode, leaving the step in place
		// and skipping the save below.
		if (action.verify && !quest.step.IsCompleted ()) {
			inventory.SendMessage ("GameMode");
			return;
		}
		if (action.execute) {
			// Complete may fail or consume items, as loot steps do, and only a successful Complete
			// moves to the next step.
			if (quest.step.Complete ()) {
				quest.Next (action.next);
			}	
		} else {
			quest.Next (action.next);		
		}
		// Moving to a null step finishes the quest, which is then dropped from the active list.
		if (quest.IsCompleted ()) {
			activeQuests.Remove (quest);
		}
		if (action.close || quest.IsCompleted ()) {
			inventory.SendMessage ("GameMode");
		} else {
			OnNPCQuest (quest);
		}
		SaveActiveQuests ();
	}
		
	public void OnQuestAction1 ()
	{
		Debug.Log (" step is " + quest.step);
		// Button one always runs the first action.
		Step.Action action1 = quest.step.buttons [0];
		OnAction (action1);
	}
	
	public void OnQuestAction2 ()
	{
		// Button two runs the last action, so with a single action both buttons would run the same
		// one.
		Step.Action action2 = quest.step.buttons [quest.step.buttons.Length - 1];
		OnAction (action2);
	}
	
	public void OnStepUpdate (string stepUpdate)
	{
		Notify.Notification (stepUpdate, Color.green);		
	}
	
	public void OnStepInstruction (string stepUpdate)
	{
		hints.text = stepUpdate;
	}
	
	public void OnNPCQuest (Quest quest)
	{
		this.quest = quest;
		Debug.Log ("opening quest " + quest.name);
		if (quest.step == null)
		{
			Debug.LogError("Quest is already completed " + quest.name);
			return;
		}
			
		// A step that is already satisfied when the dialog opens is completed and advanced first,
		// so the dialog shows its completeStep instead.
		if (quest.step.IsCompleted() && quest.step.completeStep != null)
		{
			if(quest.step.Complete())
			{
				quest.Next(quest.step.completeStep);
			}
		}
		inventory.SendMessage ("ShowQuestPanelNPC");
		QuestTitle.text = quest.GetTitle();
		QuestContent.text =quest.step.GetStory ();
		Step.Action action1 = null;
		Step.Action action2 = null;
		// Button one gets the first action and button two the last. Actions A, B, C show A and C,
		// and with a single action the second button is hidden.
		foreach (Step.Action action in quest.step.buttons) {
			if (action1 == null) {
				action1 = action;
			} else {
				action2 = action;
			}	
		}
		ActionButton1.SetActiveRecursively (action1 != null);
		if (action1 != null) {
			var l = ActionButton1.GetComponentInChildren<UILabel> ();
			string text = Language.Get (action1.text, this);
			// A missing translation comes back as null, and the raw key is shown instead.
			if (text == null)
			{
				Debug.LogWarning(string.Format("{0} has no translation", action1.text));
				text = action1.text;
			}
			l.text = text;
		}
		ActionButton2.SetActiveRecursively (action2 != null);
		if (action2 != null) {
			var l = ActionButton2.GetComponentInChildren<UILabel> ();
			string text = Language.Get (action2.text, this);
			if (text == null)
			{
				Debug.LogWarning(string.Format("{0} has no translation", action2.text));
				text = action2.text;
			}
			l.text = text;
		}
		questMenu.ShowMenu(quest.step.menu);
  	}
	
	public void OnQuestButton()
	{
		attention.enabled = false;
		// The first active quest not marked as NPC opens its dialog directly instead of the quest
		// list.
		foreach (Quest quest in activeQuests)
		{
			if (!quest.NPC)
			{
				OnNPCQuest(quest);
				return;
			}
		}
		inventory.SendMessage ("ShowQuestPanel");
		questList.ReloadQuests ();
		attention.enabled = false;
	}
	
	public Quest this [string key]
	{
		get
		{
			if (questIndex.ContainsKey (key))
			{
				return questIndex[key];
			}
			Debug.Log(string.Format("Quest {0} not found", key));
			return null;
		}
	}
	
	public ICollection<Quest> GetQuests()
	{
		// Returns the dictionary's live values view, which reflects later index changes.
		return questIndex.Values;
	}
	
	void Start ()
	{
		// LoadActiveQuests can return the very list that activeQuests refers to, so the field gets
		// a fresh list before copying. Quests without a step are left out, and every kept quest's
		// step is begun.
		List<Quest> loaded = LoadActiveQuests ();
		IndexQuests ();
		activeQuests = new List<Quest> ();		
		foreach (Quest quest in loaded)
		{
			if (quest.step != null)
			{
				activeQuests.Add (quest);
				quest.step.BeginStep ();
			}
		}
	}
}
