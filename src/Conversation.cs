/*
 * XML-mapped conversation with an ID, a Fields node and a DialogEntries node; GetProperty returns
 * the first field matching both title and type, converted to T, or default(T).
 */
using UnityEngine;
using System.Xml.Serialization;

// Conversation Class

public class Conversation {
	
	// Attribute: ID
	[XmlAttribute("ID")]
	public int Id { get; set; }
	
	// Node: Fields
	[XmlElement("Fields")]
	public ConversationProperties Properties { get; set; }
	
	// Node: DialogEntries
	[XmlElement("DialogEntries")]
	public DialogEntries DialogEntries { get; set; }
	
	public T GetProperty<T>(string title, ConversationProperty.PropertyType type)
	{
		foreach(var item in Properties.PropertyList)
			if(item.Type == type && item.Title == title)
				return (T)System.Convert.ChangeType(item.Value, typeof(T));
			
		return default(T);
	}
}
