using System.Linq;
using UnityEngine;

/// <summary>
/// The quest list panel: one entry per available quest, in quest order.
/// </summary>
public class UIQuestsStorage : MonoBehaviour
{
	public QuestManager questManager;
	public GameObject template;
	public float spacing = 60f;

	public void ReloadQuests()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
		int row = 0;
		foreach (Quest quest in questManager.GetQuests().Where(q => q.IsAvailabel()).OrderBy(q => q.order))
		{
			GameObject entry = Instantiate(template) as GameObject;
			entry.transform.parent = transform;
			entry.transform.localPosition = new Vector3(0, -spacing * row++, 0);
			entry.GetComponent<QuestEntry>().ShowQuest(quest);
		}
	}
}
