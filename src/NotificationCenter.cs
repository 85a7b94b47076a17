using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Posts named notifications to the components that observe them, at once and in the order they were added.
/// An observer added without a handler gets the notification through its method named like the notification.
/// </summary>
public static class NotificationCenter
{
	static readonly List<NotificationReceiver> receivers = new List<NotificationReceiver>();

	public static void AddObserver(Component observer, string name)
	{
		AddObserver(observer, name, null);
	}

	public static void AddObserver(Component observer, string name, Action<Notification> eventToBeNotified)
	{
		receivers.Add(new NotificationReceiver(observer, name, eventToBeNotified));
	}

	public static void RemoveObserver(Component observer, string name)
	{
		receivers.RemoveAll(receiver => receiver.Receiver == observer && receiver.Name == name);
	}

	public static void RemoveObserver(Component observer, string name, Action<Notification> eventToBeNotified)
	{
		receivers.RemoveAll(receiver => receiver.Receiver == observer && receiver.Name == name && (eventToBeNotified == null || receiver.notifyEvent == eventToBeNotified));
	}

	public static void PostNotification(string name)
	{
		PostNotification(name, null, null);
	}

	public static void PostNotification(string name, Component sender)
	{
		PostNotification(name, sender, null);
	}

	public static void PostNotification(string name, Component sender, Hashtable data)
	{
		Notification notification = new Notification(sender, name, data ?? new Hashtable());

		// handlers may add, remove and post while this runs, so go over a copy and skip whoever left
		foreach (NotificationReceiver receiver in receivers.ToArray())
		{
			if (receiver.Name != name || !receivers.Contains(receiver))
				continue;

			if (receiver.Receiver == null)
			{
				receivers.Remove(receiver);
				continue;
			}

			if (receiver.notifyEvent != null)
				receiver.notifyEvent(notification);
			else
				receiver.Receiver.SendMessage(name, notification, SendMessageOptions.DontRequireReceiver);
		}
	}
}
