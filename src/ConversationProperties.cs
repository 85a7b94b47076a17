/*
 * XML mapping for a conversation's Fields node: each Field element becomes a ConversationProperty
 * whose Type attribute names an enum value, with Title and Value read as child elements.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

// Conversation Properties Class

public class ConversationProperties {
	[XmlElement("Field")]
	public List<ConversationProperty> PropertyList { get; set; }
}

// Conversation Property Class

public class ConversationProperty {
	[XmlAttribute("Type")]
	public PropertyType Type { get; set; }
	
	public string Title { get; set; }
	public string Value { get; set; }
	
	public enum PropertyType
	{
		Text,
		Files,
		Actor,
		Boolean,
		Number
	}
}
