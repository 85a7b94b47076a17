// Stand-in for UnityEngine.Debug: messages go to the console (and to an optional listener of the host or a test).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Receives each message with its kind ("Log", "Warning", "Error", "Exception").</summary>
		public static Action<string, string> Listener;
		public static bool isDebugBuild { get; set; }

		static void Write(string kind, object message)
		{
			Listener?.Invoke(kind, message?.ToString());
			Console.WriteLine((kind == "Log" ? "" : kind + ": ") + message);
		}

		public static void Log(object message) { Write("Log", message); }
		public static void Log(object message, Object context) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogWarning(object message, Object context) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogError(object message, Object context) { Write("Error", message); }
		public static void LogException(Exception exception) { Write("Exception", exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
	}
}
