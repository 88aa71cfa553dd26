/*
 * XML-serialisable quest record read from a "quest" element with id, title and titletr attributes.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlRoot ("quest")]
public class QuestXml
{
	[XmlAttribute]
	public string id;

	[XmlAttribute]
	public string title;

	[XmlAttribute]
	public string titletr;
}
