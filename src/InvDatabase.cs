using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items of the game; the one in the scene answers the static lookups.
/// </summary>
public class InvDatabase : MonoBehaviour
{
	static InvDatabase current;
	public List<InvBaseItem> items = new List<InvBaseItem>();

	void Awake()
	{
		current = this;
	}

	public static InvBaseItem FindByName(string name)
	{
		return current.items.Find(item => item.name == name);
	}

	public static InvBaseItem FindByID(int id)
	{
		return current.items.Find(item => item.id == id);
	}

	public static int FindItemID(InvBaseItem item)
	{
		return item == null ? -1 : item.id;
	}
}
