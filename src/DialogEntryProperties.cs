/*
 * XML mapping for a dialog entry's Fields node; each Field element becomes a DialogEntryProperty
 * whose Type attribute names a DialogEntryPropertyType value, with Title and Value as child
 * elements.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

// Dialog Entry Properties Class

public class DialogEntryProperties {
	[XmlElement("Field")]
	public List<DialogEntryProperty> PropertyList { get; set; }
}

// Dialog Entry Property Class

public class DialogEntryProperty {
	[XmlAttribute("Type")]
	public DialogEntryPropertyType Type { get; set; }
	
	public string Title { get; set; }
	public string Value { get; set; }
	
	public enum DialogEntryPropertyType
	{
		Text,
		Files,
		Actor,
		Boolean,
		Number,
		Localization
	}
}
