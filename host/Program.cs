using System;
using UnityEngine;

/// <summary>
/// Builds the launch scene (LaunchScene and the logo sequence its field points at), runs frames
/// until the launch has loaded the Main_Menu level, and exits non-zero if it never does.
/// </summary>
public static class Program
{
	public static int Main()
	{
		var scene = new GameObject("LaunchScene");
		scene.SetActive(false);

		var logos = new GameObject("Logos").AddComponent<LogoViewcontroller>();
		foreach (string name in new[] { "logo_studio", "logo_publisher" })
		{
			UITexture logo = NGUITools.AddWidget<UITexture>(logos.gameObject);
			logo.name = name;
			logo.gameObject.SetActive(false);
			logos.logos.Add(logo);
		}

		scene.AddComponent<LaunchScene>().logoViewController = logos;
		scene.SetActive(true);

		bool loaded = EngineLoop.RunUntil(() => Application.loadedLevelName == "Main_Menu", 60 * 60);
		GameSettings settings = Singleton<GameSettings>.Instance;
		Console.WriteLine("Settings: " + Application.persistentDataPath + "/Settings.SET, music " + settings.MusicVolume + ", sfx " + settings.SfxVolume + ", quality " + settings.QualityIndex);
		Console.WriteLine("Platform service: " + ZENTAVIO.PSI.Instance.PlatformService.GetType().Name);
		Console.WriteLine("Logos shown: " + (logos.isDoneShowing ? string.Join(", ", logos.logos.ConvertAll(logo => logo.name)) : "not yet"));
		Console.WriteLine(loaded ? "Main_Menu loaded after " + Time.frameCount + " frames." : "Main_Menu was not loaded.");
		return loaded ? 0 : 1;
	}
}
