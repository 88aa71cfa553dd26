using System;

[Serializable]
public class InvBaseItem
{
	public int id;
	public string name;
}

/// <summary>
/// A stack of one item of the database, with its data byte (a block's colour, for instance).
/// </summary>
[Serializable]
public class InvGameItem
{
	public int baseItemID;
	public int count = 1;
	public byte data;

	public InvGameItem(int id)
	{
		baseItemID = id;
	}

	public InvBaseItem baseItem
	{
		get { return InvDatabase.FindByID(baseItemID); }
	}

	public string name
	{
		get { return baseItem == null ? null : baseItem.name; }
	}

	public override string ToString()
	{
		return string.Format("{0} x{1} ({2})", name, count, data);
	}
}
