using System.Collections;

using UnityEngine;

/// <summary>
/// A posted notification: who sent it, its name and its data.
/// </summary>
public class Notification
{
	public Notification(Component sender, string name, Hashtable data)
	{
		this.Sender = sender;
		this.Name = name;
		this.Data = data;
	}

	public Component Sender { get; private set; }
	public string Name { get; private set; }
	public Hashtable Data { get; private set; }
}
