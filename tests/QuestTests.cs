/*
 * Plays quests through commands and checks the NPC panel, the hint and notify labels, the
 * attention marker and each quest's current step. A fresh scene opens the first quest's panel by
 * itself, which the first test checks and the others start from.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests : SceneTest
{
	/// <summary>
	/// Orders labels top to bottom by descending world height and joins their text with bars, so
	/// list order can be compared as one string.
	/// </summary>
	string Labels(Transform list)
	{
		return string.Join("|", list.GetComponentsInChildren<UILabel>().OrderBy(l => -l.transform.position.y).Select(l => l.text));
	}

	[Fact]
	public void FirstStartOpensTheFirstQuestAndButtonTwoRunsTheLastAction()
	{
		Assert.True(scene.npcPanel.activeSelf);
		Assert.Equal("The Hunter", scene.questManager.QuestTitle.text);
		Assert.Equal("Maybe later", scene.questManager.ActionButton2.GetComponentInChildren<UILabel>().text);
		// Button 2 carries the last action, which closes the panel and leaves the hunter on its
		// intro step.
		Run("button 2");
		Assert.False(scene.npcPanel.activeSelf);
		Assert.Equal("Intro", scene.hunter.step.name);
	}

	[Fact]
	public void AcceptKillCompleteAndMoveOn()
	{
		Run("button 1");
		Assert.Equal("Kill Zombie: 0/2\n", scene.hints.text);
		Run("kill Zombie");
		Assert.Equal("Zombie: [FF0000]1/2", scene.notify.text);
		Assert.False(scene.attention.marker.activeSelf);
		// The marker stays hidden while kills are missing and shows once the second kill is in and
		// the hunter is visited.
		Run("kill Zombie", "npc Hunter");
		Assert.True(scene.attention.marker.activeSelf);
		Run("button 1");
		Assert.Equal("Reward", scene.hunter.step.name);
		Run("button 1");
		Assert.True(scene.hunter.IsCompleted());
		Assert.Empty(scene.questManager.activeQuests);
		Assert.False(scene.npcPanel.activeSelf);
	}

	[Fact]
	public void VerifyBlocksAnIncompleteStepAndKillsClampAtTotal()
	{
		// The second press does not move past the task step while it is incomplete. A third kill,
		// made with attention turned off, leaves the count clamped at 2 and attention still off.
		Run("button 1", "button 1");
		Assert.Equal("Task", scene.hunter.step.name);
		Assert.False(scene.npcPanel.activeSelf);
		Run("kill Zombie", "kill Zombie");
		scene.attention.enabled = false;
		Run("kill Zombie");
		Assert.Equal(2, ((KillStep)scene.hunter.step).kills[0].completed);
		Assert.False(scene.attention.enabled);
	}

	[Fact]
	public void LootOfAnyDataIsCollectedAndConsumed()
	{
		// Both gifts count toward the goal even though the second carries data 5; the hand-in
		// takes 3 of the 4 given and leaves one.
		Run("npc Gatherer", "button 1", "give Wood 2", "give Wood 2 5");
		Assert.Equal("Wood: 2/3", scene.notify.text);
		Run("button 1");
		Assert.Equal("Reward", scene.gatherer.step.name);
		Assert.Equal(1, scene.inventory.Count("Wood", -1));
	}

	[Fact]
	public void PlacedBlocksAreCounted()
	{
		Run("npc Builder");
		Assert.Equal("Press Q to see your task. Place two stone blocks.", scene.questManager.QuestContent.text);
		Run("button 1");
		Assert.Equal("Place Stone: 0/2\n", scene.hints.text);
		// Neither the sand nor the stone placed with a fourth argument counts, so only one of two
		// is complete.
		Run("place Stone 0 0 0", "place Sand 1 0 0", "place Stone 2 0 0 1");
		Assert.Equal(1, ((PlaceStep)scene.builder.step).requiredBlock[0].completed);
		Run("place Stone 3 0 0");
		Assert.Equal("Stone: [00FF00]2/2", scene.notify.text);
		Assert.True(scene.attention.enabled);
	}

	[Fact]
	public void QuestsAndProgressComeBackAfterARestartCountedOnce()
	{
		// Progress saved on quit returns once: the hunter's kill stays at 1, and the builder's
		// first placement counts as 1 rather than double.
		Run("button 1", "kill Zombie", "npc Builder", "button 1");
		Restart();
		Assert.Equal(new[] { scene.hunter, scene.builder }, scene.questManager.activeQuests);
		Assert.Equal(1, ((KillStep)scene.hunter.step).kills[0].completed);
		Run("place Stone 0 0 0");
		Assert.Equal(1, ((PlaceStep)scene.builder.step).requiredBlock[0].completed);
		Assert.False(scene.npcPanel.activeSelf);
	}

	[Fact]
	public void TheQuestListShowsAvailableQuestsInOrder()
	{
		Transform list = scene.questList.transform;
		Run("quests");
		Assert.True(scene.questPanel.activeSelf);
		Assert.Equal("The Hunter|Zombies roam the fields at night. Will you hunt two of them?", Labels(list));
		Run("exp 250", "quests");
		Assert.Equal("The Hunter", Labels(list).Split('|')[0]);
		Assert.Equal("The Builder", Labels(list).Split('|')[2]);
		scene.hunter.step = null;
		Run("quests");
		// Titles and descriptions alternate, so the even positions hold the titles. Clearing the
		// hunter's step drops it, leaving the gatherer before the builder.
		Assert.Equal(new[] { "The Gatherer", "The Builder" }, Labels(list).Split('|').Where((text, i) => i % 2 == 0));
		// Listing while the builder quest is active opens its NPC panel instead of the list.
		Run("npc Builder", "button 1", "quests");
		Assert.True(scene.npcPanel.activeSelf);
		Assert.Equal("The Builder", scene.questManager.QuestTitle.text);
	}

	[Fact]
	public void TheMenuShowsAnActionOnceItsQuestIsAvailable()
	{
		// The menu is empty until 250 experience makes the builder quest available. After that,
		// both the scroll command and choosing item 1 reset the scroll panel to 0, and the choice
		// closes the panel.
		Assert.Equal(0, scene.questMenu.transform.childCount);
		Run("exp 250", "npc Hunter");
		Assert.Equal("I hear the builder needs a hand.", Labels(scene.questMenu.transform));
		scene.scrollPanel.transform.localPosition = new Vector3(0, 80, 0);
		Run("scroll");
		Assert.Equal(0f, scene.scrollPanel.transform.localPosition.y);
		scene.scrollPanel.transform.localPosition = new Vector3(0, 80, 0);
		Run("menu 1");
		Assert.Equal(0f, scene.scrollPanel.transform.localPosition.y);
		Assert.False(scene.npcPanel.activeSelf);
	}
}
