/*
 * Checks NotificationCenter delivery. An observer registered with a handler receives the post
 * through that handler, while one registered without a handler receives it through its method of
 * the notification's name. Removed or destroyed observers receive nothing, and a handler may
 * remove itself and post again in the middle of a delivery. Listener writes each delivery as a
 * string, so both the path taken and the order show in one list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class NotificationCenterTests : GameTest
{
	/// <summary>Records what reaches it, through a handler or through its method named like the notification.</summary>
	class Listener : MonoBehaviour
	{
		public readonly List<string> received = new List<string>();
		public Hashtable lastData;

		public void OnPing(Notification n)
		{
			received.Add("handler:" + n.Name);
			// Keeping Data lets the tests check which Hashtable arrived.
			lastData = n.Data;
		}

		/// <summary>
		/// This method is private and is reached only by name, through the handler-less
		/// registration.
		/// </summary>
		void Ping(Notification n)
		{
			received.Add("method:" + n.Name + ":" + n.Sender.name);
		}
	}

	Listener Make(string name)
	{
		return new GameObject(name).AddComponent<Listener>();
	}

	[Fact]
	public void ObserversReceiveThroughHandlerOrNamedMethod()
	{
		Listener withHandler = Make("a"), withMethod = Make("b"), other = Make("c");
		NotificationCenter.AddObserver(withHandler, "Ping", withHandler.OnPing);
		NotificationCenter.AddObserver(withMethod, "Ping");
		NotificationCenter.AddObserver(other, "Pong", other.OnPing);

		NotificationCenter.PostNotification("Ping", withHandler);

		Assert.Equal(new[] { "handler:Ping" }, withHandler.received);
		// Posting without data still delivers a Hashtable, non-null and empty.
		Assert.NotNull(withHandler.lastData);
		Assert.Empty(withHandler.lastData);
		// "a" is the sender's name, because the post was sent by withHandler and not by the
		// receiver.
		Assert.Equal(new[] { "method:Ping:a" }, withMethod.received);
		Assert.Empty(other.received);
	}

	[Fact]
	public void RemovedOrDestroyedObserverGetsNothing()
	{
		Listener removed = Make("a"), destroyed = Make("b"), kept = Make("c");
		NotificationCenter.AddObserver(removed, "Ping", removed.OnPing);
		NotificationCenter.AddObserver(destroyed, "Ping", destroyed.OnPing);
		NotificationCenter.AddObserver(kept, "Ping", kept.OnPing);
		NotificationCenter.RemoveObserver(removed, "Ping", removed.OnPing);
		Object.Destroy(destroyed.gameObject);
		// Object.Destroy takes effect only after the frame, so a frame runs before the post.
		EngineLoop.RunFrames(1);

		NotificationCenter.PostNotification("Ping", kept, new Hashtable { { "x", 1 } });

		Assert.Empty(removed.received);
		Assert.Empty(destroyed.received);
		Assert.Single(kept.received);
		Assert.Equal(1, kept.lastData["x"]);
		NotificationCenter.RemoveObserver(kept, "Ping");
	}

	[Fact]
	public void HandlerMayRemoveItselfAndPostDuringDelivery()
	{
		Listener first = Make("a"), second = Make("b");
		var order = new List<string>();
		// Declared as null first so the lambda can refer to itself when it removes its own
		// registration.
		System.Action<Notification> once = null;
		once = n =>
		{
			order.Add("first");
			NotificationCenter.RemoveObserver(first, "Ping", once);
			NotificationCenter.PostNotification("Pong", first);
		};
		NotificationCenter.AddObserver(first, "Ping", once);
		NotificationCenter.AddObserver(second, "Ping", n => order.Add("second"));
		NotificationCenter.AddObserver(second, "Pong", n => order.Add("pong"));

		NotificationCenter.PostNotification("Ping", first);
		NotificationCenter.PostNotification("Ping", first);

		// First post: once logs "first", and its nested Pong is delivered at once as "pong" before
		// second's Ping handler logs "second". Second post: once is gone, so only "second"
		// appears. The nested post therefore finishes before the outer delivery goes on, and the
		// removal does not skip the next observer.
		Assert.Equal(new[] { "first", "pong", "second", "second" }, order);
		NotificationCenter.RemoveObserver(second, "Ping");
		NotificationCenter.RemoveObserver(second, "Pong");
	}
}
