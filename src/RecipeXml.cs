/*
 * Maps a recipe to XML for XmlSerializer, with a name, category, mana cost, repeated ingredient
 * rows, required names and a result item.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

[Serializable]
[XmlRoot("recipe")]
public class RecipeXml {
	[XmlAttribute] public string name;
	[XmlAttribute][DefaultValue("Custom")] public string category;
	[XmlAttribute][DefaultValue(0f)] public float mana;
	[XmlElement("row")] public Row[] rows;
	[XmlElement("require")] public string[] require;
	public Item result;

	[Serializable]
	public class Row {
		[XmlElement("item")] public Item[] items;
	}

	[Serializable]
	public class Item {
		[XmlAttribute] public string name;
		/// <summary>
		/// The initializer makes a missing count read as 1, because DefaultValue only lets
		/// XmlSerializer omit the attribute when writing and never sets it on read.
		/// </summary>
		[XmlAttribute][DefaultValue(1)] public int count = 1;
		[XmlAttribute][DefaultValue(0)] public int data;
		[XmlAttribute][DefaultValue(false)] public bool inheritData;
	}
}
