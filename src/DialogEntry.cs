/*
 * XML-mapped dialog node: an ID, its conversation ID, root and group flags, a Fields node and
 * links to other entries.
 */
using UnityEngine;
using System.Xml.Serialization;

// Dialog Entry Class

public class DialogEntry {
	
	// Attribute: ID
	[XmlAttribute("ID")]
	public int Id { get; set; }
	
	// Attribute: ConversationID
	[XmlAttribute("ConversationID")]
	public int ConversationId { get; set; }
	
	// Attribute: IsRoot
	[XmlAttribute("IsRoot")]
	public bool IsRoot { get; set; }
	
	// Attribute: IsGroup
	[XmlAttribute("IsGroup")]
	public bool IsGroup { get; set; }

	// Node: Fields
	[XmlElement("Fields")]
	public DialogEntryProperties Properties { get; set; }
	
	// Node: OutgoingLinks
	[XmlElement("OutgoingLinks")]
	public DialogEntryLinks OutgoingLinks { get; set; }
	
	/// <summary>
	/// Linear search over the fields; the first one matching both title and type is converted to T
	/// with Convert.ChangeType, and no match returns default(T).
	/// </summary>
	public T GetProperty<T>(string title, DialogEntryProperty.DialogEntryPropertyType type)
	{
		foreach(var item in Properties.PropertyList)
			if(item.Type == type && item.Title == title)
				return (T)System.Convert.ChangeType(item.Value, typeof(T));
			
		return default(T);
	}
}
