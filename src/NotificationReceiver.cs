/*
 * Holds one subscription: the receiving Component, the notification name, and the callback invoked
 * with a Notification.
 */
using System;

using UnityEngine;

public class NotificationReceiver
{
	
	public NotificationReceiver(Component receiver, string name, Action<Notification> eventToBeNotified)	
	{
		this.Receiver = receiver;
		this.Name = name;
		this.notifyEvent = eventToBeNotified;
	}
    public Component Receiver { get; set; }
    public string Name { get; private set; }
	public Action<Notification> notifyEvent { get; private set; }
}
