// Stand-in for Unity's Network (no multiplayer session here) and WWW (a real HTTP GET).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Network
	{
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
		/// <summary>
		/// Both overloads do nothing, where Unity removes the buffered RPCs.
		/// </summary>
		public static void RemoveRPCs(NetworkPlayer playerToRemove) { }
		public static void RemoveRPCs(NetworkViewID viewID) { }
	}

	public struct NetworkPlayer
	{
		public string ipAddress { get { return "127.0.0.1"; } }
	}

	public struct NetworkViewID
	{
	}

	public enum NetworkConnectionError
	{
		NoError = 0
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<string> request;

		public WWW(string url)
		{
			request = client.GetStringAsync(url);
		}

		public bool isDone { get { return request.IsCompleted; } }
		public string text { get { return request.IsCompletedSuccessfully ? request.Result : ""; } }
		public string error { get { return request.IsFaulted ? request.Exception.InnerException.Message : request.IsCanceled ? "timed out" : null; } }
		public void Dispose() { }
	}
}
