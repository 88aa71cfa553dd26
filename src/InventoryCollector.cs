using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items the player holds, one stack per item and data value.
/// </summary>
public class InventoryCollector : MonoBehaviour
{
	public delegate void CollectHandler(InvGameItem item);
	public event CollectHandler OnCollect;

	public List<InvGameItem> items = new List<InvGameItem>();

	/// <summary>
	/// A data value of -1 counts every data value.
	/// </summary>
	public int Count(string name, int data)
	{
		int count = 0;
		foreach (InvGameItem item in items)
		{
			if (item.name == name && (data == -1 || item.data == data))
			{
				count += item.count;
			}
		}
		return count;
	}

	/// <summary>
	/// A positive count adds the items and raises OnCollect; a negative one takes them away, or
	/// takes nothing and returns false when fewer are held. False for an unknown item.
	/// </summary>
	public bool Collect(string name, int data, int count)
	{
		InvBaseItem baseItem = InvDatabase.FindByName(name);
		if (baseItem == null)
		{
			return false;
		}
		if (count > 0)
		{
			InvGameItem stack = items.Find(item => item.baseItemID == baseItem.id && item.data == data);
			if (stack == null)
			{
				stack = new InvGameItem(baseItem.id) { count = 0, data = (byte)data };
				items.Add(stack);
			}
			stack.count += count;
			if (OnCollect != null)
			{
				OnCollect(new InvGameItem(baseItem.id) { count = count, data = (byte)data });
			}
			return true;
		}
		if (Count(name, data) < -count)
		{
			return false;
		}
		int left = -count;
		foreach (InvGameItem stack in items.FindAll(item => item.baseItemID == baseItem.id && (data == -1 || item.data == data)))
		{
			int taken = Mathf.Min(left, stack.count);
			stack.count -= taken;
			left -= taken;
		}
		items.RemoveAll(item => item.count == 0);
		return true;
	}

	public bool Remove(string name, int data, int count)
	{
		return Collect(name, data, -count);
	}
}
