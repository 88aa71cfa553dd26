using UnityEngine;

/// <summary>
/// Switches between the game and the quest panels.
/// </summary>
public class Inventory : MonoBehaviour
{
	public GameObject questPanelNPC;
	public GameObject questPanel;

	public void ShowQuestPanelNPC()
	{
		questPanel.SetActive(false);
		questPanelNPC.SetActive(true);
	}

	public void ShowQuestPanel()
	{
		questPanelNPC.SetActive(false);
		questPanel.SetActive(true);
	}

	public void GameMode()
	{
		questPanelNPC.SetActive(false);
		questPanel.SetActive(false);
	}
}
