using System;
using UnityEngine;
using Xunit;

/// <summary>
/// A test on a fresh scene: the player's values start new, and an exception in the frame loop fails
/// the test.
/// </summary>
public abstract class SceneTest : GameTest, IDisposable
{
	protected SceneTest()
	{
		PlayerValues.Reset();
		PlayerValues.ActiveControllerType = ControllerType.KeyboardMouse;
		PlayerMotionScript.isInDialog = false;
		Debug.Listener = (kind, message) => Assert.True(kind != "Exception", message);
	}

	void IDisposable.Dispose()
	{
		Debug.Listener = null;
		Dispose();
	}
}

/// <summary>
/// Builds scene objects as their prefabs would: the object inactive, its components added and their
/// inspector fields set, then activated. Characters stand on the Default layer, which the player's
/// hit mask covers.
/// </summary>
public static class Scene
{
	/// <summary>An inactive object, for the caller to fill and activate.</summary>
	public static GameObject Make(string name, Vector3 position, Transform parent = null)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	static Transform Child(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		return go.transform;
	}

	/// <summary>The main camera with the player camera rig.</summary>
	public static PlayerCamera Camera()
	{
		GameObject go = Make("Main Camera", Vector3.zero);
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		Child("Camera", go.transform);
		PlayerCamera rig = go.AddComponent<PlayerCamera>();
		rig.cameraCoordinates = new SphericalCoordinates { radius = 10, elevation = 1 };
		rig.cameraDialogCoordinates = new SphericalCoordinates { radius = 5, elevation = 0.5f };
		rig.shakeFalloffCurve = new AnimationCurve();
		go.SetActive(true);
		return rig;
	}

	/// <summary>A flat terrain with its collider, which the blood decals of the dead and the mouse's clicks need.</summary>
	public static Terrain Terrain()
	{
		var go = new GameObject("Terrain");
		go.AddComponent<TerrainCollider>();
		return go.AddComponent<Terrain>();
	}

	/// <summary>Pier, facing +z, unarmed, with one quick and one heavy attack for each weapon.</summary>
	public static Player Player(Vector3 position)
	{
		GameObject go = Make("Pier", position);
		go.AddComponent<Animator>();
		go.AddComponent<Rigidbody>();
		go.AddComponent<BoxCollider>();
		go.AddComponent<NavMeshAgent>();
		Transform model = Child("Model", go.transform);
		var refs = go.AddComponent<PierTransformReferences>();
		refs.pier_normal = refs.pier_armor = new PierTransformReferences.PierModelReference
		{
			root = model,
			hips = Child("Hips", model),
			mesh = Child("Mesh", model).gameObject.AddComponent<SkinnedMeshRenderer>(),
			sword = Child("Sword", model),
			swordHand = Child("Hand", model),
			swordBody = Child("Back", model)
		};
		Child("CameraTarget", go.transform).localPosition = Vector3.up;
		Child("MouseTarget", go.transform);
		var data = ScriptableObject.CreateInstance<SOPlayerData>();
		data.playerHitLayerMask = 1;
		data.quickFistAttacks.Add(new SOPlayerData.QuickAttackData());
		data.quickSwordAttacks.Add(new SOPlayerData.QuickAttackData());
		foreach (var list in new[] { data.specialFistAttacks, data.specialSwordAttacks })
		{
			var phase = new SOPlayerData.SpecialAttackData.AttackPhase { damage = 20, spherePosition = Vector3.forward };
			list.Add(new SOPlayerData.SpecialAttackData { heavyAttackIndex = 1, phases = { phase } });
		}
		Player player = go.AddComponent<Player>();
		player.data = data;
		go.AddComponent<PlayerMotionScript>().transformReferences = refs;
		go.AddComponent<MouseMotionController>();
		go.AddComponent<PlayerAudioController>();
		var particles = go.AddComponent<PlayerParticleScript>();
		particles.enemyHitParticle = particles.bloodHitParticle = new GameObject("Hit").AddComponent<ParticleSystem>();
		go.SetActive(true);
		return player;
	}

	/// <summary>An NPC with its ragdoll (a model whose hips have a body) and its hit reaction.</summary>
	public static T Npc<T>(string name, Vector3 position, bool isEnemy, Transform parent = null) where T : NPC
	{
		GameObject go = Make(name, position, parent);
		go.AddComponent<BoxCollider>();
		go.AddComponent<NPCKnockback>();
		Transform model = Child("Model", go.transform), hips = Child("Hips", model);
		hips.gameObject.AddComponent<BoxCollider>();
		hips.gameObject.AddComponent<Rigidbody>();
		T npc = go.AddComponent<T>();
		npc.data = ScriptableObject.CreateInstance<SONPCData>();
		npc.isEnemy = isEnemy;
		npc.characterModel = model.gameObject;
		npc.characterHips = hips.gameObject;
		npc.characterMeshRenderer = Child("Mesh", model).gameObject.AddComponent<SkinnedMeshRenderer>();
		go.SetActive(true);
		return npc;
	}

	/// <summary>An enemy swordsman; its sword, held in its hips, drops when it dies.</summary>
	public static Swordsman Swordsman(Vector3 position)
	{
		Swordsman swordsman = Npc<Swordsman>("Swordsman", position, true);
		GameObject sword = Child("Swordsman_Sword", swordsman.characterHips.transform).gameObject;
		sword.AddComponent<BoxCollider>().enabled = false;
		sword.AddComponent<Rigidbody>().isKinematic = true;
		sword.AddComponent<Renderer>();
		return swordsman;
	}

	/// <summary>The Wyerd, unarmed, with its sword hanging under it.</summary>
	public static Wyerd Wyerd(Vector3 position)
	{
		GameObject go = Make("Wyerd", position);
		go.AddComponent<Rigidbody>();
		go.AddComponent<BoxCollider>();
		Wyerd wyerd = go.AddComponent<Wyerd>();
		wyerd.data = ScriptableObject.CreateInstance<SOWyerdData>();
		wyerd.weapon = Child("Sword", go.transform);
		go.SetActive(true);
		return wyerd;
	}

	/// <summary>A closed chest with its lid's animator and its use radius.</summary>
	public static TreasureChest Chest(string uniqueName, Vector3 position)
	{
		GameObject go = Make("Chest", position);
		Child("Lid", go.transform).gameObject.AddComponent<Animator>();
		Child("UseRadius", go.transform).gameObject.AddComponent<PlayerUseRadiusInformer>();
		TreasureChest chest = go.AddComponent<TreasureChest>();
		chest.UniqueName = uniqueName;
		go.SetActive(true);
		return chest;
	}

	/// <summary>A barrel whose model of two staves breaks apart.</summary>
	public static DestructableScript Barrel(Vector3 position)
	{
		GameObject go = Make("Barrel", position);
		go.AddComponent<BoxCollider>();
		Transform model = Child("Model", go.transform);
		Child("Stave", model);
		Child("Stave", model);
		DestructableScript barrel = go.AddComponent<DestructableScript>();
		barrel.normalBarrel = model.gameObject;
		go.SetActive(true);
		return barrel;
	}

	/// <summary>A waypoint linked both ways to the given ones.</summary>
	public static T Waypoint<T>(string name, Vector3 position, params Waypoint[] neighbours) where T : Waypoint
	{
		T waypoint = Make(name, position).AddComponent<T>();
		foreach (Waypoint other in neighbours)
		{
			waypoint.neighbours.Add(other);
			other.neighbours.Add(waypoint);
		}
		waypoint.gameObject.SetActive(true);
		return waypoint;
	}
}
