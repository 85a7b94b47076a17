// Stand-in for Steamworks.NET's SteamAPI, CallResult, Callback and handle types: results queue up and are delivered on the next RunCallbacks.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		internal interface IListener
		{
			void Deliver(ulong call, object result);
		}

		internal static bool ready;
		internal static readonly List<IListener> listeners = new List<IListener>();
		static List<KeyValuePair<ulong, object>> pending = new List<KeyValuePair<ulong, object>>();
		static ulong lastCall;

		public static bool Init()
		{
			ready = true;
			return true;
		}

		public static void Shutdown()
		{
			ready = false;
		}

		/// <summary>
		/// Delivers the results queued before this call; those queued by the handlers wait for the next one.
		/// </summary>
		public static void RunCallbacks()
		{
			List<KeyValuePair<ulong, object>> due = pending;
			pending = new List<KeyValuePair<ulong, object>>();
			foreach (KeyValuePair<ulong, object> item in due)
			{
				foreach (IListener listener in listeners.ToArray())
				{
					listener.Deliver(item.Key, item.Value);
				}
			}
		}

		/// <summary>
		/// A new call handle whose result (if any) arrives on the next RunCallbacks.
		/// </summary>
		internal static SteamAPICall_t Post(object result)
		{
			lastCall++;
			if (result != null)
			{
				pending.Add(new KeyValuePair<ulong, object>(lastCall, result));
			}
			return new SteamAPICall_t(lastCall);
		}

		/// <summary>
		/// Queues a result for every Callback of its type.
		/// </summary>
		internal static void Broadcast(object result)
		{
			pending.Add(new KeyValuePair<ulong, object>(0, result));
		}

		/// <summary>
		/// Set by a test: while true, call results arrive empty with the I/O failure flag, as when Steam has lost its servers.
		/// </summary>
		public static bool serversUnreachable;
	}

	public sealed class CallResult<T> : SteamAPI.IListener where T : struct
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		APIDispatchDelegate func;
		ulong call;

		public CallResult(APIDispatchDelegate func = null)
		{
			this.func = func;
		}

		public static CallResult<T> Create(APIDispatchDelegate func = null)
		{
			return new CallResult<T>(func);
		}

		/// <summary>
		/// Waits for the given call's result, dropping any earlier one; an invalid handle never answers.
		/// </summary>
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null)
			{
				this.func = func;
			}
			Cancel();
			call = hAPICall.m_SteamAPICall;
			if (call != 0)
			{
				SteamAPI.listeners.Add(this);
			}
		}

		void Cancel()
		{
			call = 0;
			SteamAPI.listeners.Remove(this);
		}

		void SteamAPI.IListener.Deliver(ulong call, object result)
		{
			if (call != 0 && call == this.call && result is T)
			{
				Cancel();
				if (func != null)
				{
					bool failed = SteamAPI.serversUnreachable;
					func(failed ? default(T) : (T)result, failed);
				}
			}
		}
	}

	public sealed class Callback<T> : SteamAPI.IListener where T : struct
	{
		public delegate void DispatchDelegate(T param);

		readonly DispatchDelegate func;

		public Callback(DispatchDelegate func)
		{
			this.func = func;
			SteamAPI.listeners.Add(this);
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T>(func);
		}

		public void Unregister()
		{
			SteamAPI.listeners.Remove(this);
		}

		void SteamAPI.IListener.Deliver(ulong call, object result)
		{
			if (call == 0 && result is T)
			{
				func((T)result);
			}
		}
	}

	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;

		public SteamAPICall_t(ulong value)
		{
			m_SteamAPICall = value;
		}
	}

	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong id)
		{
			m_SteamID = id;
		}

		public static bool operator ==(CSteamID a, CSteamID b)
		{
			return a.m_SteamID == b.m_SteamID;
		}

		public static bool operator !=(CSteamID a, CSteamID b)
		{
			return a.m_SteamID != b.m_SteamID;
		}

		public override bool Equals(object other)
		{
			return other is CSteamID && ((CSteamID)other).m_SteamID == m_SteamID;
		}

		public override int GetHashCode()
		{
			return m_SteamID.GetHashCode();
		}
	}

	public struct SteamLeaderboard_t
	{
		public ulong m_SteamLeaderboard;

		public SteamLeaderboard_t(ulong value)
		{
			m_SteamLeaderboard = value;
		}
	}

	public struct SteamLeaderboardEntries_t
	{
		public ulong m_SteamLeaderboardEntries;

		public SteamLeaderboardEntries_t(ulong value)
		{
			m_SteamLeaderboardEntries = value;
		}
	}

	public struct UGCHandle_t
	{
		public ulong m_UGCHandle;

		public UGCHandle_t(ulong value)
		{
			m_UGCHandle = value;
		}
	}
}
