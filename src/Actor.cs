/*
 * Maps XML actor records for XmlSerializer: an Actor has an ID attribute and a Fields node whose
 * Field elements become ActorProperty entries with a Type attribute and Title and Value child
 * elements.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

// Actor Class

public class Actor {
	
	// Attribute: ID
	[XmlAttribute("ID")]
	public int Id { get; set; }
	
	// Node: Fields
	[XmlElement("Fields")]
	public ActorProperties Properties { get; set; }
	
	/// <summary>
	/// Returns the first field matching both title and type, converted by Convert.ChangeType, or
	/// default(T) when none matches.
	/// </summary>
	public T GetProperty<T>(string title, ActorProperty.PropertyType type)
	{
		foreach(var item in Properties.PropertyList)
			if(item.Type == type && item.Title == title)
				return (T)System.Convert.ChangeType(item.Value, typeof(T));
			
		return default(T);
	}
}

// Actor Properties Class

public class ActorProperties {
	[XmlElement("Field")]
	public List<ActorProperty> PropertyList { get; set; }
}

// Actor Property Class

public class ActorProperty {
	[XmlAttribute("Type")]
	public PropertyType Type { get; set; }
	public string Title { get; set; }
	public string Value { get; set; }
	
	public enum PropertyType
	{
		Text,
		Files,
		Boolean,
		Number
	}
}
