/*
 * Wraps the list of deserialized Actor elements and looks one up.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

// Actors Class

public class Actors {
	
	// List: Actor
	[XmlElement("Actor")]
	public List<Actor> ActorList { get; set; }
	
	/// <summary>
	/// Uses name as a field title and returns the first actor whose Text field with that title is
	/// non-empty, otherwise null.
	/// </summary>
	public Actor GetActor(string name)
	{
		foreach(Actor actor in ActorList)
		{
			string actorName = actor.GetProperty<string>(name, ActorProperty.PropertyType.Text);
		
			if(!string.IsNullOrEmpty(actorName))
				return actor;
		}
		
		return null;
	}
}
