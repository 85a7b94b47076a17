using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

// Dialog Entries Class

public class DialogEntries {
	
	// List: DialogEntry
	[XmlElement("DialogEntry")] 
	public List<DialogEntry> EntryList { get; set; }
}
