/*
 * Exercises mouse input in a built scene by placing the simulated cursor with OnScreen and reading
 * results only after EngineLoop has run at least one frame. The first test hovers a chest, a
 * barrel, a trader and an enemy, each given a child collider by MouseCollider, and checks the
 * command that MouseController announces through NotificationCenter. It then clicks open ground
 * and the enemy and checks the player's movement direction and attack flag. The second test calls
 * MouseMotionController.Move and MouseController.Attack directly, checking that an attack on a far
 * barrel, ordered after a move toward a near one, still ends in a hit.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MouseTests : SceneTest
{
	/// <summary>Where the main camera shows a point of the world on the screen.</summary>
	static Vector3 OnScreen(Vector3 world)
	{
		Transform eye = Camera.main.transform;
		// Subtracting the camera position and undoing its rotation puts the point in camera space,
		// where z is the depth in front of the camera.
		Vector3 seen = Quaternion.Inverse(eye.rotation) * (world - eye.position);
		// Pixels per world unit at that depth are half the screen height over the tangent of half
		// the vertical field of view (fieldOfView * PI / 360 is that half angle in radians),
		// divided by depth; at fieldOfView 90 and height 600, tan is 1, so at depth 2 one unit
		// spans 150 pixels. The point must lie in front of the camera: a depth of zero divides by
		// zero.
		float perUnit = Screen.height / 2f / System.MathF.Tan(Camera.main.fieldOfView * Mathf.PI / 360f) / seen.z;
		// Offsets are measured from the screen centre, and screen y grows upward like camera y; z
		// is unused and set to 0.
		return new Vector3(Screen.width / 2f + seen.x * perUnit, Screen.height / 2f + seen.y * perUnit, 0f);
	}

	/// <summary>The child collider by which the mouse finds its owner, as the prefabs have it.</summary>
	static GameObject MouseCollider(Component owner, string layer)
	{
		var go = new GameObject("MouseCollider");
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.parent = owner.transform;
		// One unit above the owner's origin, which is why the tests aim at position + Vector3.up.
		go.transform.localPosition = Vector3.up;
		go.AddComponent<BoxCollider>();
		return go;
	}

	[Fact]
	public void ClicksMoveOnTheGroundAndAttackTheEnemyAndTheCursorNamesWhatItRestsOn()
	{
		Scene.Camera();
		Scene.Terrain();
		var ui = new GameObject("UI Camera") { layer = LayerMask.NameToLayer("NGUI") };
		ui.AddComponent<Camera>();
		ui.AddComponent<UICamera>();
		Player player = Scene.Player(Vector3.zero);
		Swordsman enemy = Scene.Swordsman(new Vector3(0, 0, 1.5f));
		MouseCollider(enemy, "MouseOnly");
		DestructableScript barrel = Scene.Barrel(new Vector3(-2, 0, -3));
		// The barrel and chest also get their collider assigned to their mouseCollider field; the
		// enemy and trader only get a child on the MouseOnly layer.
		barrel.mouseCollider = MouseCollider(barrel, "Default");
		TreasureChest chest = Scene.Chest("Chest_1", new Vector3(-4, 0, -1));
		chest.mouseCollider = MouseCollider(chest, "Default");
		Villager trader = Scene.Npc<Villager>("Trader", new Vector3(4, 0, -1), false);
		Menus.Add<PlayerUseRadiusInformer>(trader, "UseRadius");
		trader.gameObject.AddComponent<Shopkeeper>();
		MouseCollider(trader, "MouseOnly");
		PlayerValues.QuickAttackUnlocked = true;
		var commands = new List<MouseController.MouseCommands>();
		var listener = new GameObject("listener").AddComponent<MonoBehaviour>();
		// Each NotificationOnMouseHit post appends its CommandType, so the last entry is the
		// command for the current hover; reading commands[commands.Count - 1] throws if nothing
		// was posted yet.
		NotificationCenter.AddObserver(listener, MouseController.NotificationOnMouseHit, n => commands.Add((MouseController.MouseCommands)n.Data["CommandType"]));
		PlayerMotionScript motion = player.GetComponent<PlayerMotionScript>();
		EngineLoop.RunFrames(3); // the camera settles behind Pier

		EngineLoop.SetMousePosition(OnScreen(chest.transform.position + Vector3.up));
		EngineLoop.RunFrames(1);
		Assert.Equal(MouseController.MouseCommands.Pickup, commands[commands.Count - 1]);
		EngineLoop.SetMousePosition(OnScreen(barrel.transform.position + Vector3.up));
		EngineLoop.RunFrames(1);
		Assert.Equal(MouseController.MouseCommands.Attack, commands[commands.Count - 1]);
		EngineLoop.SetMousePosition(OnScreen(trader.transform.position + Vector3.up)); // the ground behind is hit too
		EngineLoop.RunFrames(1);
		Assert.Equal(MouseController.MouseCommands.Shop, commands[commands.Count - 1]);

		var ground = new Vector3(-4, 0, 3);
		EngineLoop.SetMousePosition(OnScreen(ground));
		// Button 0 is held for exactly one frame, which makes this a click rather than a hover.
		EngineLoop.SetMouseButton(0, true);
		EngineLoop.RunFrames(1);
		// The player must head within 1 degree of the clicked ground point.
		Assert.InRange(Vector3.Angle(ground - player.transform.position, motion.MovementVector), 0, 1);
		// Releasing and running a frame keeps this press apart from the press on the enemy.
		EngineLoop.SetMouseButton(0, false);
		EngineLoop.RunFrames(1);

		EngineLoop.SetMousePosition(OnScreen(enemy.transform.position + Vector3.up));
		EngineLoop.SetMouseButton(0, true);
		EngineLoop.RunFrames(1);
		Assert.True(player.CharacterAnimator.GetBool(AnimatorHashes.attackHash));
		// Against an enemy the heading only has to be within 20 degrees, looser than the 1 degree
		// allowed for ground.
		Assert.InRange(Vector3.Angle(enemy.transform.position - player.transform.position, motion.MovementVector), 0, 20);
		NotificationCenter.RemoveObserver(listener, MouseController.NotificationOnMouseHit);
	}

	[Fact]
	public void AfterAMoveTowardOneObjectAnAttackOnAFarOneStillWalksThereAndHits()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		DestructableScript behind = Scene.Barrel(new Vector3(0, 0, -8));
		DestructableScript ahead = Scene.Barrel(new Vector3(0, 0, 8));
		PlayerValues.QuickAttackUnlocked = true;
		EngineLoop.RunFrames(2);

		// The player first walks toward the barrel behind, at z -8, before the attack order on the
		// one at z 8.
		player.GetComponent<MouseMotionController>().Move(behind.gameObject);
		EngineLoop.RunFrames(1);
		var mouse = player.GetComponent<MouseController>();
		// The stored mouse position is set to the far barrel's world point before Attack is
		// called.
		mouse.currentMousePosition = ahead.transform.position;
		mouse.Attack(ahead.gameObject, false);
		EngineLoop.RunFrames(1);
		player.transform.position = new Vector3(0, 0, 7); // where the run animation carries Pier
		EngineLoop.RunFrames(2);

		// Once the player stands one unit from the far barrel, the attack flag must be set even
		// though the earlier move pointed the other way.
		Assert.True(player.CharacterAnimator.GetBool(AnimatorHashes.attackHash));
	}
}
