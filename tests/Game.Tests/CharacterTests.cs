/*
 * Drives gameplay scenes frame by frame through EngineLoop and checks combat, health and stamina
 * regeneration, NPC movement, pickups, chests, fire and spawning by their visible results. Each
 * test builds its objects with the Scene helpers and lets a frame or two pass before acting. It
 * then stands in for input or animation, either by calling MouseController methods through Click
 * or by sending the messages that animation events and triggers would send. The outcome is read
 * back from health values, animator parameters, PlayerValues and, through Me and Stat, the
 * platform service's stats and achievements.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZENTAVIO;

public class CharacterTests : SceneTest
{
	/// <summary>What MouseController does when a click lands on the target (these scenes have no UICamera, so the mouse casts no ray).</summary>
	static void Click(Player player, Component target, bool heavy)
	{
		// Putting the cursor on the target stands in for the click's position before the attack
		// call gets the target object directly.
		var mouse = player.GetComponent<MouseController>();
		mouse.currentMousePosition = target.transform.position;
		if (heavy)
			mouse.StrongAttack(target.gameObject);
		else
			mouse.Attack(target.gameObject, false);
		// One frame lets the controller act on the attack, because callers read the animator's
		// attack parameters right after Click returns.
		EngineLoop.RunFrames(1);
	}

	static ulong Me
	{
		// Index 0 of the profile is the local player; Stat and the achievement checks look records
		// up under this identifier.
		get { return PSI.Instance.PlayerProfile.GetPlayerIdentifier(0); }
	}

	static int Stat(string name)
	{
		int value;
		// The bool that TryGetInteger returns is discarded, so only the out value reaches the
		// caller.
		PSI.Instance.UserStats.TryGetInteger(Me, name, out value);
		return value;
	}

	[Fact]
	public void EnemyThatSeesThePlayerRunsToItAndHitsIt()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		Swordsman enemy = Scene.Swordsman(new Vector3(0, 0, 8));
		float full = player.health;

		// At 60 frames a second this is half a second, which the enemy 8 units away needs to have
		// spotted the player and started running.
		EngineLoop.RunFrames(30);
		Assert.True(enemy.CharacterAnimator.GetBool(AnimatorHashes.runHash));
		// RunUntil gives up after 300 frames and its result is asserted, so a blow that never
		// lands fails here.
		Assert.True(EngineLoop.RunUntil(() => player.health < full, 300));

		// Exactly one blow is expected: health must drop by one attackDamage and no more.
		Assert.Equal(full - enemy.data.attackDamage, player.health);
		// The enemy has to stop no nearer than 1 unit and no farther than its attackRange.
		Assert.InRange(Vector3.Distance(enemy.transform.position, player.transform.position), 1, enemy.data.attackRange);
	}

	[Fact]
	public void PlayerBeatsAnEnemyWithFistsAndSwordUntilItDiesAsARagdoll()
	{
		Scene.Camera();
		Scene.Terrain();
		// The platform service has to exist before the kill so that Stat can read
		// num_enemies_killed afterwards.
		PSI.Instance.CreateService<DefaultPlatformService, CotDGameData>();
		Player player = Scene.Player(Vector3.zero);
		Swordsman enemy = Scene.Swordsman(new Vector3(0, 0, 1.5f));
		// Model and hips are taken now because the enemy object itself is destroyed on death, and
		// both are checked afterwards for the ragdoll.
		GameObject model = enemy.characterModel, hips = enemy.characterHips;
		EngineLoop.RunFrames(1);
		PlayerValues.SetSpecialBought(0);
		PlayerValues.SetSpecialBought(4);

		// A quick blow takes 5, a heavy one 20, out of 50; the animation sends the events.
		Animator animator = player.CharacterAnimator;
		// The same combo runs first with fists, then with the sword. Each round costs 5 + 20 = 25,
		// so health goes 50 → 25 in the first round and 25 → 0 in the second.
		foreach (bool sword in new[] { false, true })
		{
			if (sword)
			{
				PlayerValues.IsSwordFound = true;
				PlayerValues.AttemptToSelectSword(true);
			}
			// Health is recorded per round so each round's losses are measured from its own start.
			float health = enemy.health;
			Click(player, enemy, false);
			Assert.True(animator.GetBool(AnimatorHashes.attackHash));
			// These three messages take the place of the attack animation's events, in the order
			// the quick attack plays them.
			player.SendMessage("OnAttackStarted", 1);
			player.SendMessage("OnDoDamage", 1);
			player.SendMessage("OnHoldAttack", false);
			Assert.Equal(health - 5, enemy.health);
			Assert.True(enemy.GetComponent<NPCKnockback>().IsStunned);
			Click(player, enemy, true);
			Assert.Equal(1, animator.GetInteger(AnimatorHashes.heavyAttackHash));
			// The argument differs between fists and sword, yet the expected loss is 20 in both
			// cases.
			player.SendMessage("OnDoHeavyDamage", sword ? 1 : 5);
			player.SendMessage("OnHeavyAttackEnded");
			Assert.Equal(health - 25, enemy.health);
		}
		// Unity destroys objects at the end of a frame, so one frame must pass before the dead
		// enemy reads as gone.
		EngineLoop.RunFrames(1);

		// Unity's overloaded == treats a destroyed object as null, so this asserts destruction
		// rather than a null reference.
		Assert.True(enemy == null);
		// The model is detached from the destroyed enemy and left alive, and its hips body is no
		// longer kinematic: the ragdoll.
		Assert.True(model != null && model.transform.parent == null);
		Assert.False(hips.rigidbody.isKinematic);
		Assert.Equal(0, player.EnemyCount());
		Assert.Empty(CharactersController.GetAll());
		Assert.Equal(1, Stat("num_enemies_killed"));
		// The fist stat stays at 0 because the killing blow fell in the sword round.
		Assert.Equal(0, Stat("num_enemies_killed_fist"));
	}

	[Fact]
	public void SwordSpecialBoughtFirstLeavesEachWeaponItsOwnSpecial()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		Swordsman enemy = Scene.Swordsman(new Vector3(0, 0, 1.5f));
		EngineLoop.RunFrames(2);
		// The purchases are made in the reverse order of the previous test.
		PlayerValues.SetSpecialBought(4);
		PlayerValues.SetSpecialBought(0);

		// Fists first, then sword. After purchases in this order, a heavy click must still set
		// heavyAttackHash to 1 in both passes.
		foreach (bool sword in new[] { false, true })
		{
			PlayerValues.IsSwordFound = sword;
			PlayerValues.AttemptToSelectSword(true);
			EngineLoop.RunFrames(1);
			Click(player, enemy, true);
			Assert.Equal(1, player.CharacterAnimator.GetInteger(AnimatorHashes.heavyAttackHash));
			// Ending the heavy attack lets the next pass start a fresh one.
			player.SendMessage("OnHeavyAttackEnded");
		}
	}

	[Fact]
	public void PlayerLeftAloneAfterAHitRegainsHealthAtFullSpeedAndStaminaAtItsOwn()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		// At 50 units the enemy only serves as the source of the hit.
		Swordsman enemy = Scene.Swordsman(new Vector3(0, 0, 50));
		// A 20-second full refill makes the stamina fraction after a few seconds easy to measure.
		player.data.fullStaminaRegenerationTime = 20;
		EngineLoop.RunFrames(1);
		float full = player.health;
		player.Damage(30, 1, enemy);
		float health = player.health;
		player.curStamina = 0;

		// This runs the no-hit delay, truncated to whole seconds, plus one more second. A 5-second
		// delay gives 360 frames, the 6 seconds the stamina check expects.
		EngineLoop.RunFrames(60 * (int)player.data.regenerateHealthAfterLastHitTime + 60);

		// Regeneration starts once the no-hit delay has passed and runs for about a second.
		float perSecond = full / player.data.fullHealthRegenerationTime;
		Assert.InRange(player.health - health, 0.9f * perSecond, 1.1f * perSecond);
		// Stamina refills all the while, over its own time: 6 of 20 seconds.
		Assert.InRange(player.curStamina / player.maxStamina, 0.28f, 0.32f);
	}

	[Fact]
	public void PatrolMembersFollowTheirLeaderAlongTheWaypoints()
	{
		GameObject leader = Scene.Make("Patrol", Vector3.zero);
		PatrolGroup group = leader.AddComponent<PatrolGroup>();
		group.waypoints.Add(Scene.Waypoint<Waypoint>("P1", Vector3.zero));
		group.waypoints.Add(Scene.Waypoint<Waypoint>("P2", new Vector3(0, 0, 20)));
		Swordsman[] members =
		{
			Scene.Npc<Swordsman>("Left", new Vector3(-1, 0, -1), true, leader.transform),
			Scene.Npc<Swordsman>("Right", new Vector3(1, 0, -1), true, leader.transform)
		};
		// The leader is activated only after its waypoints and members are in place.
		leader.SetActive(true);

		// The members keep their places beside the leader, a few steps behind, there and back.
		Assert.True(EngineLoop.RunUntil(() => leader.transform.position.z > 19.5f, 600));
		// At the far end the members must trail the leader by at most 6 units.
		Assert.All(members, m => Assert.InRange(m.transform.position.z, 14, 20));
		Assert.True(EngineLoop.RunUntil(() => leader.transform.position.z < 0.5f, 600));
		Assert.All(members, m => Assert.InRange(m.transform.position.z, 0, 5));
		// With precision 1, xUnit rounds to one decimal place, so each member must have kept its
		// side offset of -1 or 1 after the round trip.
		Assert.Equal(-1, members[0].transform.position.x, 1);
		Assert.Equal(1, members[1].transform.position.x, 1);
	}

	[Fact]
	public void VillagerWalksTheWaypointsToItsJob()
	{
		Waypoint home = Scene.Waypoint<Waypoint>("Home", Vector3.zero);
		Waypoint lane = Scene.Waypoint<Waypoint>("Lane", new Vector3(10, 0, 0), home);
		var smithy = Scene.Waypoint<InterestWaypoint>("Smithy", new Vector3(10, 0, 10), lane);
		smithy.npcAction = Villager.IdleActivity.Hammering;
		lane.neighbours.Add(null); // a waypoint deleted from the scene leaves its link empty
		Villager villager = Scene.Npc<Villager>("Villager", new Vector3(1, 0, 1), false);
		// The smallest distance to Lane seen over the whole walk is kept, to show the path passed
		// by it.
		float nearestToLane = float.MaxValue;

		// This allows 1800 frames, 30 seconds, for the walk to end in the hammering job.
		Assert.True(EngineLoop.RunUntil(() =>
		{
			nearestToLane = Mathf.Min(nearestToLane, Vector3.Distance(villager.transform.position, lane.transform.position));
			return villager.CharacterAnimator.GetBool(AnimatorHashes.jobHammeringHash);
		}, 1800));
		// Passing within 2.5 units of Lane shows the villager followed the links rather than going
		// straight from (1,0,1) to (10,0,10).
		Assert.True(nearestToLane < 2.5f);
		// The villager must stand within the smithy's standRange, with 0.3 units of tolerance.
		Assert.InRange(Vector3.Distance(villager.transform.position, smithy.transform.position), 0, smithy.standRange + 0.3f);
	}

	[Fact]
	public void CoinsRaiseTheGoldTheSwordArmsThePlayerAndABlowBreaksABarrel()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		// The coin comes from the Crate loot entry's gold drop.
		CoinPickup coin = SOGameSettings.GetLootInfo("Crate").CreateGoldDrop().GetComponent<CoinPickup>();
		var sword = Scene.Make("SwordPickup", Vector3.right);
		sword.AddComponent<Renderer>();
		sword.AddComponent<SwordPickup>();
		sword.SetActive(true);
		DestructableScript barrel = Scene.Barrel(new Vector3(0, 0, 1.5f));
		EngineLoop.RunFrames(2);

		// The trigger entries are sent by hand, in place of the physics contacts.
		coin.SendMessage("OnTriggerEnter", player.collider);
		sword.SendMessage("OnTriggerEnter", player.collider);
		// A quick blow with nothing else in reach should break the barrel 1.5 units ahead.
		player.SendMessage("OnDoDamage", 1);
		EngineLoop.RunFrames(1);

		// Picking the coin up destroys it; Unity's == reports that as null.
		Assert.True(coin == null);
		// The coin must be worth between 1 and 5 gold.
		Assert.InRange(PlayerValues.GoldCurrency, 1, 5);
		Assert.True(PlayerValues.IsSwordFound && PlayerValues.IsSwordSelected);
		Assert.True(player.GetComponent<PlayerMotionScript>().IsArmed());
		Assert.True(player.GetComponent<PierTransformReferences>().pier_normal.sword.gameObject.activeSelf);
		Assert.True(barrel.isBroken);
		// A broken barrel has all its pieces released to physics and its own collider disabled.
		Assert.All(barrel.rigidbodies, body => Assert.False(body.isKinematic));
		Assert.False(barrel.collider.enabled);
	}

	[Fact]
	public void KickedChestPaysOutOnceAndStaysLooted()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		TreasureChest chest = Scene.Chest("Chest_1", new Vector3(0, 0, 1));
		EngineLoop.RunFrames(1);
		// The informer's trigger tells the chest that the player is within reach.
		chest.GetComponentInChildren<PlayerUseRadiusInformer>().SendMessage("OnTriggerEnter", player.collider);

		// The use button posts this; the kick animation sends the rest.
		NotificationCenter.PostNotification("NotificationUseInput", player);
		// Controls are taken away as soon as the kick starts.
		Assert.False(GameState.Instance.EnableControls);
		player.SendMessage("OnKickedChest");
		EngineLoop.RunFrames(60);
		player.SendMessage("OnKickDone");
		// Gold is recorded after the first kick so a second kick can be shown to pay nothing.
		int gold = PlayerValues.GoldCurrency;
		player.SendMessage("OnKickedChest");
		EngineLoop.RunFrames(60);

		Assert.True(GameState.Instance.EnableControls);
		Assert.InRange(gold, 20, 40);
		Assert.Equal(gold, PlayerValues.GoldCurrency);
		// A new chest with the same name must start opened, so the looted state follows the name,
		// not the instance.
		TreasureChest reloaded = Scene.Chest("Chest_1", new Vector3(0, 0, 1));
		EngineLoop.RunFrames(1);
		Assert.True(reloaded.isOpened);
	}

	[Fact]
	public void KickedChestWithNoLootStillOpens()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		TreasureChest chest = Scene.Chest("Chest_2", new Vector3(0, 0, 1));
		// With an empty loot identifier the chest must still open and pay no gold.
		chest.lootIdentifier = string.Empty;
		EngineLoop.RunFrames(1);
		chest.GetComponentInChildren<PlayerUseRadiusInformer>().SendMessage("OnTriggerEnter", player.collider);

		NotificationCenter.PostNotification("NotificationUseInput", player);
		player.SendMessage("OnKickedChest");
		EngineLoop.RunFrames(60);

		Assert.True(chest.isOpened);
		Assert.True(chest.GetComponentInChildren<Animator>().GetBool("OpenChest"));
		Assert.Equal(0, PlayerValues.GoldCurrency);
	}

	[Fact]
	public void BefriendedWyerdFollowsThePlayerAndFightsBesideIt()
	{
		Scene.Camera();
		Scene.Terrain();
		Player player = Scene.Player(Vector3.zero);
		// The Wyerd must be both befriended and set as follower to take the follower place.
		PlayerValues.BefriendedWyerd = PlayerValues.IsFollowerWyerd = true;
		Wyerd wyerd = Scene.Wyerd(new Vector3(10, 0, 10));
		// The Wyerd counts as in place when it is within 1 unit of the spot the player assigns it.
		System.Func<bool> inPlace = () => Vector3.Distance(wyerd.transform.position, player.GetFollowerPosition(wyerd)) < 1;
		EngineLoop.RunFrames(1);

		Assert.True(EngineLoop.RunUntil(inPlace, 600));
		// Moving the player shows the Wyerd follows again, not only once.
		player.transform.position = new Vector3(0, 0, -10);
		Assert.True(EngineLoop.RunUntil(inPlace, 600));
		// An enemy 4 units from the player should draw the Wyerd into attacking.
		Swordsman enemy = Scene.Swordsman(new Vector3(4, 0, -10));
		Assert.True(EngineLoop.RunUntil(() => wyerd.CharacterAnimator.GetBool("attacking"), 600));
		wyerd.SendMessage("OnAttackStarted", 1);
		wyerd.SendMessage("OnDoDamage", 1);

		Assert.Same(enemy, wyerd.enemy);
		// The Swordsman starts at 50 health, so this checks one Wyerd fist hit landed on it.
		Assert.Equal(50 - ((SOWyerdData)wyerd.data).fistAttackDamage, enemy.health);
	}

	[Fact]
	public void PlayerTakesSevenAttackersAtOnceOthersThreeAndTheRestWaitInRows()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		Swordsman guard = Scene.Npc<Swordsman>("Guard", Vector3.zero, false);
		// Eight NPCs are placed in a line at z = 1 to 8 and registered in that order.
		NPC[] line = Enumerable.Range(1, 8).Select(i => Scene.Npc<NPC>("Line", new Vector3(0, 0, i), false)).ToArray();
		// Their attack behaviour is switched off so they leave the queues as registered.
		guard.disableAttackBehaviour = true;
		foreach (NPC npc in line)
			npc.disableAttackBehaviour = true;
		EngineLoop.RunFrames(1);
		foreach (NPC npc in line)
		{
			player.RegisterEnemy(npc);
			guard.RegisterEnemy(npc);
		}

		// The player lets the first seven registered attack it and the guard only the first three.
		Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1, 0 }, line.Select(n => player.CanBeAttackedByNPC(n) ? 1 : 0));
		Assert.Equal(new[] { 1, 1, 1, 0, 0, 0, 0, 0 }, line.Select(n => guard.CanBeAttackedByNPC(n) ? 1 : 0));
		// Waiting rows follow registration order: the first four get row 0 and the next four row
		// 1.
		Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 1 }, line.Select(player.GetWaitingRow));

		// Around the player, those the queue refuses wait 3 units plus their row away.
		foreach (NPC npc in line)
			player.UnRegisterEnemy(npc);
		// This keeps the player alive through the 600 frames of attacks.
		player.isInvulnerable = true;
		// Ten swordsmen are placed 36 degrees apart at distances 4, 4.5, … 8.5, so they close in
		// from all sides.
		Swordsman[] ring = Enumerable.Range(0, 10)
			.Select(i => Scene.Swordsman(Quaternion.Euler(0, i * 36, 0) * Vector3.forward * (4 + i * 0.5f))).ToArray();
		EngineLoop.RunFrames(600);
		Assert.All(ring, e =>
		{
			float distance = Vector3.Distance(e.transform.position, player.transform.position);
			if (player.CanBeAttackedByNPC(e))
				Assert.True(distance <= e.data.attackRange);
			else
				Assert.InRange(distance, 3, 3.1f + player.GetWaitingRow(e));
		});
		// At least one of the ring must be allowed to attack.
		Assert.Contains(ring, player.CanBeAttackedByNPC);
	}

	[Fact]
	public void SpecialOnlyTargetsShrugOffQuickBlowsAndInvulnerableOnesLoseNoHealth()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		Swordsman armored = Scene.Swordsman(new Vector3(-0.6f, 0, 1.5f));
		Swordsman blessed = Scene.Swordsman(new Vector3(0.6f, 0, 1.5f));
		DestructableScript crate = Scene.Barrel(new Vector3(0, 0, 2));
		// The armored swordsman and the crate only take special attacks; blessed takes none.
		armored.canOnlyGetHitBySpecialAttacks = crate.canOnlyGetHitBySpecialAttacks = true;
		blessed.isInvulnerable = true;
		EngineLoop.RunFrames(2);

		// A quick blow leaves armored unharmed and unstunned and the crate whole. Blessed loses no
		// health but is still stunned.
		player.SendMessage("OnDoDamage", 1);
		Assert.Equal(50, armored.health);
		Assert.False(armored.GetComponent<NPCKnockback>().IsStunned);
		Assert.False(crate.isBroken);
		Assert.Equal(50, blessed.health);
		Assert.True(blessed.GetComponent<NPCKnockback>().IsStunned);

		// The heavy blow takes 20 from armored (50 → 30) and breaks the crate, but blessed stays
		// at 50.
		player.SendMessage("OnDoHeavyDamage", 5);
		Assert.Equal(30, armored.health);
		Assert.True(crate.isBroken);
		Assert.Equal(50, blessed.health);

		// A sword special breaks them too.
		DestructableScript box = Scene.Barrel(new Vector3(0, 0, 2.2f));
		box.canOnlyGetHitBySpecialAttacks = true;
		PlayerValues.IsSwordFound = true;
		PlayerValues.AttemptToSelectSword(true);
		EngineLoop.RunFrames(2);
		player.SendMessage("OnDoHeavyDamage", 1);
		Assert.True(box.isBroken);
	}

	[Fact]
	public void HeavyBlowKillingFourIsAnAchievementAndOnlyTheNewestDeadStay()
	{
		Scene.Camera();
		Scene.Terrain();
		PSI.Instance.CreateService<DefaultPlatformService, CotDGameData>();
		Player player = Scene.Player(Vector3.zero);
		DeadTracker.Instance.maxDead = 3;
		// The four enemies stand at x = -0.6, -0.2, 0.2 and 0.6, all within one heavy blow's
		// reach.
		Swordsman[] enemies = Enumerable.Range(0, 4).Select(i => Scene.Swordsman(new Vector3(i * 0.4f - 0.6f, 0, 1.5f))).ToArray();
		GameObject[] models = enemies.Select(e => e.characterModel).ToArray();
		GameObject firstSword = enemies[0].characterHips.transform.GetChild(0).gameObject;
		// Health of 20 lets the single heavy blow kill every one of them.
		foreach (Swordsman enemy in enemies)
			enemy.health = 20;
		EngineLoop.RunFrames(2);

		player.SendMessage("OnDoHeavyDamage", 5);
		EngineLoop.RunFrames(1);

		Assert.All(enemies, e => Assert.True(e == null));
		// With maxDead at 3, the fourth death removes the oldest model and the hips child taken
		// above, while the other three models remain.
		Assert.True(models[0] == null && firstSword == null);
		Assert.All(models.Skip(1), m => Assert.True(m != null));
		// The ground blood mesh is found by object name; vertex 0 must still be at the origin and
		// vertex 4 must not.
		Vector3[] blood = GameObject.Find("GroundBloodDrawer").GetComponent<MeshFilter>().mesh.vertices;
		Assert.Equal(Vector3.zero, blood[0]);
		Assert.NotEqual(Vector3.zero, blood[4]);
		bool done;
		PSI.Instance.Achievements.TryGetAchievementCompleted(Me, AchievementsController.achievementKillingBlow4, out done);
		Assert.True(done);
	}

	[Fact]
	public void EnemyKilledWhereNoTerrainLiesBleedsUnderItself()
	{
		Scene.Camera();
		// At y = 2 with no terrain in the scene, the blood has nowhere to land but under the
		// enemy.
		Player player = Scene.Player(Vector3.up * 2);
		Swordsman enemy = Scene.Swordsman(new Vector3(0, 2, 1.5f));
		enemy.health = 5;
		EngineLoop.RunFrames(2);

		player.SendMessage("OnDoDamage", 1);
		EngineLoop.RunFrames(1);

		Assert.True(enemy == null);
		Vector3[] blood = GameObject.Find("GroundBloodDrawer").GetComponent<MeshFilter>().mesh.vertices;
		// The first four vertices of the blood mesh must lie 0.5 to 2 units from where the enemy
		// stood.
		Assert.All(blood.Take(4), v => Assert.InRange(Vector3.Distance(v, new Vector3(0, 2, 1.5f)), 0.5f, 2));
	}

	[Fact]
	public void QuickBlowKillingFourIsAnAchievementToo()
	{
		Scene.Camera();
		Scene.Terrain();
		PSI.Instance.CreateService<DefaultPlatformService, CotDGameData>();
		Player player = Scene.Player(Vector3.zero);
		foreach (Swordsman enemy in Enumerable.Range(0, 4).Select(i => Scene.Swordsman(new Vector3(i * 0.4f - 0.6f, 0, 1.5f))))
		{
			enemy.health = 5;
			enemy.characterHips.layer = 8;
		}
		EngineLoop.RunFrames(2);

		// No frame runs before the check, so the achievement must be recorded within this one
		// message.
		player.SendMessage("OnDoDamage", 1);

		bool done;
		PSI.Instance.Achievements.TryGetAchievementCompleted(Me, AchievementsController.achievementKillingBlow4, out done);
		Assert.True(done);
	}

	[Fact]
	public void SpawnerWithNoSpawnTimeSpawnsEveryoneAllAroundIt()
	{
		GameObject go = Scene.Make("Spawner", new Vector3(10, 0, 10));
		var spawner = go.AddComponent<IncrementalGroupSpawner>();
		// Spawned clones are named after this plain object, which is why the children are found
		// below by the Bandit prefix.
		spawner.objectToSpawnPrefab = new GameObject("Bandit");
		spawner.amountToSpawn = 40;
		spawner.maxGroupSize = 4;
		go.SetActive(true);

		spawner.StartSpawning();
		// With no spawn time set, all 40 must be out within 240 frames.
		EngineLoop.RunFrames(240);

		Transform[] spawned = go.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Bandit")).ToArray();
		Assert.Equal(40, spawned.Length);
		Assert.All(spawned, t => Assert.InRange(Vector3.Distance(t.position, go.transform.position), 0, spawner.spawnRadius));
		// Some spawn below the centre's x and some below its z, so they spread around the spawner
		// rather than to one side.
		Assert.Contains(spawned, t => t.position.x < 10);
		Assert.Contains(spawned, t => t.position.z < 10);
	}

	[Fact]
	public void BurntEnemyStillTurnsOnThePlayer()
	{
		Scene.Camera();
		// The player starts 50 units away, too far to be the enemy's target at first.
		Player player = Scene.Player(new Vector3(0, 0, 50));
		Swordsman enemy = Scene.Swordsman(Vector3.zero);
		var fire = new GameObject("Fire").AddComponent<FireDamage>();
		fire.soFireDamage = ScriptableObject.CreateInstance<SOFireDamage>();
		EngineLoop.RunFrames(1);

		// A single trigger stay must hurt the enemy by one fire damage.
		fire.SendMessage("OnTriggerStay", enemy.collider);
		Assert.Equal(50 - fire.soFireDamage.damage, enemy.health);
		// Bringing the player within 1.2 units lets the burnt enemy attack it.
		player.transform.position = new Vector3(0, 0, 1.2f);
		float health = player.health;

		Assert.True(EngineLoop.RunUntil(() => player.health < health, 300));
	}

	[Fact]
	public void FireHurtsWhoStaysInItOncePerDamageTime()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		var fire = new GameObject("Fire").AddComponent<FireDamage>();
		fire.soFireDamage = ScriptableObject.CreateInstance<SOFireDamage>();
		EngineLoop.RunFrames(1);
		float health = player.health;

		// Fire contact is sent on every one of 40 frames.
		for (int frame = 0; frame < 40; frame++)
		{
			fire.SendMessage("OnTriggerStay", player.collider);
			EngineLoop.RunFrames(1);
		}

		// Across the 40 frames exactly two hits land, not one per frame.
		Assert.Equal(health - 2 * fire.soFireDamage.damage, player.health);
	}
}
