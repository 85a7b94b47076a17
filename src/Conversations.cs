using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

// Conversations Class

public class Conversations {
	
	// List: Conversation
	[XmlElement("Conversation")]
	public List<Conversation> conversationList { get; set; }
}
