/*
 * Runs the launch scene: the logo controller shows its logos, and the launch script picks a
 * platform service and then loads Main_Menu. BuildLaunchScene keeps the scene root inactive until
 * the launch script holds its logo controller, so the script wakes with that reference already
 * set. The tests cover a built run, an editor run and a logo time too long for the menu to load.
 */
using UnityEngine;
using Xunit;
using ZENTAVIO;

public class LaunchTests : GameTest
{
	LogoViewcontroller BuildLaunchScene()
	{
		var scene = new GameObject("LaunchScene");
		scene.SetActive(false);
		var logos = new GameObject("Logos").AddComponent<LogoViewcontroller>();
		logos.logos.Add(NGUITools.AddWidget<UITexture>(logos.gameObject));
		scene.AddComponent<LaunchScene>().logoViewController = logos;
		scene.SetActive(true);
		return logos;
	}

	[Fact]
	public void BuildLaunchesSteamShowsTheLogosAndLoadsTheMainMenu()
	{
		LogoViewcontroller logos = BuildLaunchScene();

		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Main_Menu", 600));

		Assert.True(logos.isDoneShowing);
		Assert.IsType<SteamPlatformService>(PSI.Instance.PlatformService);
		Assert.Equal(76561198000000001ul, PSI.Instance.PlayerProfile.GetPlayerIdentifier(0));
		Assert.True(AudioController.IsPlaying("Main_Theme_Menu"));
	}

	[Fact]
	public void EditorLaunchUsesTheDefaultService()
	{
		EngineLoop.SetEditor(true);
		BuildLaunchScene();

		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Main_Menu", 600));

		Assert.IsType<DefaultPlatformService>(PSI.Instance.PlatformService);
	}

	[Fact]
	public void MenuWaitsForTheLogos()
	{
		LogoViewcontroller logos = BuildLaunchScene();
		// A show time of 100 outlasts the 600 frames, so neither the logos finish nor a level
		// loads.
		logos.showTime = 100f;

		EngineLoop.RunFrames(600);

		Assert.False(logos.isDoneShowing);
		Assert.Equal("", Application.loadedLevelName);
	}
}
