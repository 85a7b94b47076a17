// Stand-in for UnityEngine.Application: paths, the editor flag, level loading and Quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static string persistentDataPathValue;
		internal static bool isEditorValue;
		static readonly List<string> levels = new List<string>();
		static string pendingLevel;
		static AsyncOperation pendingOperation;
		static bool quitDone;

		/// <summary>
		/// Defaults to a folder named persistent in the working directory, created on each read,
		/// where Unity uses a per-user folder instead.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				if (persistentDataPathValue == null)
					persistentDataPathValue = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
				Directory.CreateDirectory(persistentDataPathValue);
				return persistentDataPathValue;
			}
		}

		/// <summary>The game's data folder: as in the editor, the project's Assets folder, with the project's Library folder beside it.</summary>
		public static string dataPath
		{
			get
			{
				Directory.CreateDirectory(Path.Combine(persistentDataPath, "Library"));
				return Directory.CreateDirectory(Path.Combine(persistentDataPath, "Assets")).FullName;
			}
		}
		public static bool isEditor { get { return isEditorValue; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return isEditorValue ? RuntimePlatform.LinuxEditor : RuntimePlatform.LinuxPlayer; } }
		public static string loadedLevelName { get; private set; } = "";
		/// <summary>
		/// Not a build index as in Unity: the value is the order in which names were first seen,
		/// and reading it records the current name.
		/// </summary>
		public static int loadedLevel { get { return LevelIndex(loadedLevelName); } }

		public static SystemLanguage systemLanguage
		{
			get
			{
				string english = CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
				return Enum.TryParse(english, out SystemLanguage language) ? language : SystemLanguage.Unknown;
			}
		}

		static int LevelIndex(string name)
		{
			if (!levels.Contains(name))
				levels.Add(name);
			return levels.IndexOf(name);
		}

		public static void LoadLevel(string name)
		{
			pendingLevel = name;
			pendingOperation = null;
		}

		public static void LoadLevel(int index)
		{
			// Only an index already recorded for a name works here, where Unity loads by build
			// index.
			LoadLevel(levels[index]);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			pendingLevel = name;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		/// <summary>At the end of a frame: a requested level replaces the scene, and a requested quit ends the run.</summary>
		internal static void ProcessLevelLoad()
		{
			if (pendingLevel != null && (pendingOperation == null || pendingOperation.allowSceneActivation))
			{
				string name = pendingLevel;
				AsyncOperation op = pendingOperation;
				pendingLevel = null;
				pendingOperation = null;
				loadedLevelName = name;
				Debug.Log("Loaded level " + name);
				EngineLoop.LoadLevel(LevelIndex(name));
				if (op != null)
					op.loaded = true;
			}
			if (EngineLoop.QuitRequested && !quitDone)
			{
				quitDone = true;
				EngineLoop.Quit();
			}
		}

		/// <summary>The running frame ends, then the application quits and no further frame runs.</summary>
		public static void Quit()
		{
			EngineLoop.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}

		public static void CaptureScreenshot(string filename, int superSize = 0)
		{
			Debug.Log("CaptureScreenshot " + filename);
		}

		internal static void ResetState()
		{
			loadedLevelName = "";
			pendingLevel = null;
			pendingOperation = null;
			quitDone = false;
			isEditorValue = false;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		WindowsWebPlayer,
		WindowsEditor,
		LinuxPlayer,
		LinuxEditor
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}
}
