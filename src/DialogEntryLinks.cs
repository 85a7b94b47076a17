using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

// Dialog Entry Links Class

public class DialogEntryLinks {
	
	// List: OutgoingLink
	[XmlElement("Link")]
	public List<DialogEntryLink> DialogLinkList { get; set; }
}

// Dialog Entry Link Class

public class DialogEntryLink {
	
	// Attribute: ConversationID
	[XmlAttribute("ConversationID")]
	public int ConversationId { get; set; }
	
	// Attribute: OriginDialogID
	[XmlAttribute("OriginDialogID")]
	public int OriginDialogId { get; set; }
	
	// Attribute: DestinationDialogID
	[XmlAttribute("DestinationDialogID")]
	public int DestinationDialogId { get; set; }
	
	// Attribute: IsConnector
	[XmlAttribute("IsConnector")]
	public bool IsConnector { get; set; }
}
