using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// This class holds values, which are based on the player
/// e.g. ui-texts (gold, health), player purchases etc.
/// </summary>
public static class PlayerValues
{
	#region Public consts

	/// <summary>
	/// Posted on NotificationCenter, when the player equipped or unequipped a weapon.
	/// </summary>
	public const string NotificationSwordSelectedChanged = "PlayerSwordSelectedChanged";

	/// <summary>
	/// Posted on NotificationCenter, when the player switched the selected fist attack.
	/// </summary>
	public const string NotificationSelectedSpecialFistAttackChanged = "PlayerSelectedSpecialFistAttackChanged";

	/// <summary>
	/// Posted on NotificationCenter, when the player switched the selected sword attack.
	/// </summary>
	public const string NotificationSelectedSpecialSwordAttackChanged = "PlayerSelectedSpecialSwordAttackChanged";

	/// <summary>
	/// The bonus ids that IsBonusBought takes: two health and two stamina upgrades.
	/// </summary>
	public static class BonusType
	{
		public const int HpUpgrade = 0;
		public const int HP1 = 1;
		public const int StaminaUpgrade = 2;
		public const int Stamina1 = 3;
	}

	/// <summary>
	/// The HUD parts that hudFlag holds.
	/// </summary>
	public static class HUDEnum
	{
		public const TSHUD.HUDPartFlags COIN_DISPLAY = TSHUD.HUDPartFlags.Gold;
	}

	#endregion
	
	#region Public Fields

	public static TSHUD.HUDPartFlags hudFlag;
	public static Texture2D fogTexture = null;

	#endregion
	
	#region Private Fields
	
	private static FoundPOIs foundPOIData = new FoundPOIs();
	private static SaveData saveData = new SaveData();
	
	private static bool shouldCheckForGoldAchievement = true;
	
	// Used for player start position on levels. Not real savegame
	private static Vector3 LastSavePoint;
	private static Vector3 LastSaveTarget = Vector3.zero;
	
	// Path to save the found POI data to
	public static string FoundPOISavePath
	{
    	get
    	{
        	return Path.Combine(Application.persistentDataPath, "POISaveData.cotd");
    	}
	}
	
	#endregion

	#region Public Properties
	
	public static Language selectedLanguage
	{
		get
		{
			return saveData.selectedLanguage;
		}
		set
		{
			saveData.selectedLanguage = value;
		}
	}

	public static bool IsArmorEquipped
	{
		get
		{
			return saveData.isArmorEquipped;
		}
		set
		{
			saveData.isArmorEquipped = value;
		}
	}

	public static bool IsSwordFound
	{
		get
		{
			return saveData.isSwordFound;
		}
		set
		{
			saveData.isSwordFound = value;
		}
	}

	public static bool QuickAttackUnlocked
	{
		get
		{
			return saveData.quickAttackUnlocked;
		}
		set
		{
			saveData.quickAttackUnlocked = value;
		}
	}

	public static bool[] BoughtSpecials
	{
		get
		{
			return saveData.BoughtSpecials;
		}
		set
		{
			saveData.BoughtSpecials = value;
		}
	}

	public static bool[] BoughtBonuses
	{
		get
		{
			return saveData.BoughtBonuses;
		}
		set
		{
			saveData.BoughtBonuses = value;
		}
	}

	public static bool[] UnlockedSpecials
	{
		get
		{
			return saveData.UnlockedSpecials;
		}
		set
		{
			saveData.UnlockedSpecials = value;
		}
	}

	public static bool[] UnlockedBonuses
	{
		get
		{
			return saveData.UnlockedBonuses;
		}
		set
		{
			saveData.UnlockedBonuses = value;
		}
	}

	public static string MainMissionTalkToName
	{
		get
		{
			return saveData.MainMissionTalkToName;
		}
		set
		{
			saveData.MainMissionTalkToName = value;
		}
	}

	public static string[] AllowedConversationCategories
	{
		get
		{
			return saveData.AllowedConversationCategories;
		}
		set
		{
			saveData.AllowedConversationCategories = value;
		}
	}

	public static bool[] MapIconVisibilities
	{
		get
		{
			return saveData.mapIconVisibilities;
		}
		set
		{
			saveData.mapIconVisibilities = value;
		}
	}

	public static bool BefriendedWyerd
	{
		get
		{
			return saveData.befriendedWyerd;
		}
		set
		{
			saveData.befriendedWyerd = value;
		}
	}

	public static bool IsFollowerWyerd
	{
		get
		{
			return saveData.isFollowerWyerd;
		}
		set
		{
			saveData.isFollowerWyerd = value;
		}
	}

	public static bool IsPassiveWyerd
	{
		get
		{
			return saveData.isPassiveWyerd;
		}
		set
		{
			saveData.isPassiveWyerd = value;
		}
	}

	public static bool IsRaining
	{
		get
		{
			return saveData.isRaining;
		}
		set
		{
			saveData.isRaining = value;
		}
	}

	public static bool SpawnWanderVillagers
	{
		get
		{
			return saveData.spawnWanderVillagers;
		}
		set
		{
			saveData.spawnWanderVillagers = value;
		}
	}

	public static int GoldCurrency
	{
		get
		{
			return saveData.goldCurrency;
		}
		set
		{
			saveData.goldCurrency = value;

			// The flag is static and never restored, so the gold achievement is requested at most
			// once per session, the first time gold reaches 1000.
			if (shouldCheckForGoldAchievement)
			{
				if (saveData.goldCurrency >= 1000)
				{
					AchievementsController.AwardAchievement("achievement_gold_1000");

					shouldCheckForGoldAchievement = false;
				}
			}
		}
	}

	public static bool CanTrade
	{
		get
		{
			return saveData.canTrade;
		}
		set
		{
			saveData.canTrade = value;
		}
	}

	public static string MusicTrackName
	{
		get
		{
			return saveData.musicTrackName;
		}
		set
		{
			saveData.musicTrackName = value;
		}
	}


	public static bool didFinishDemo
	{
		get
		{
			return saveData.didFinishDemo;
		}
		set
		{
			saveData.didFinishDemo = value;
		}
	}
	#endregion

	#region Public Functions

	#region Save Looted Containers

	public static bool IsObjectLooted(string objectIdentifier)
	{
		// A null list means nothing was looted yet.
		if (saveData.lootedObjects == null) return false;

		foreach (string curIdentifier in saveData.lootedObjects)
		{
			if (curIdentifier == objectIdentifier)
				return true;
		}

		return false;
	}
	
	public static void StoreLootedObject(string objectIdentifier)
	{
		// If there isn't an array of identifiers, create it!
		if (saveData.lootedObjects == null)
		{
			saveData.lootedObjects = new string[0];
		}
		
		// Create a new array which is one element larger, copy the identifiers, and add the new one in before copying back into the original array
		string[] tempIdentifiers = new string[saveData.lootedObjects.Length + 1];
		for (int identifier = 0; identifier < saveData.lootedObjects.Length; identifier++)
		{
			tempIdentifiers[identifier] = saveData.lootedObjects[identifier];
		}
		tempIdentifiers[saveData.lootedObjects.Length] = objectIdentifier;
		saveData.lootedObjects = tempIdentifiers;
	}
	
	public static bool IsChestLooted(string objectIdentifier)
	{
		if (saveData.lootedChests == null) return false;

		foreach (string curIdentifier in saveData.lootedChests)
		{
			if (curIdentifier == objectIdentifier)
				return true;
		}

		return false;
	}
	
	public static void StoreLootedChest(string objectIdentifier)
	{
		// If there isn't an array of identifiers, create it!
		if (saveData.lootedChests == null)
		{
			saveData.lootedChests = new string[0];
		}
		
		// Create a new array which is one element larger, copy the identifiers, and add the new one in before copying back into the original array
		string[] tempIdentifiers = new string[saveData.lootedChests.Length + 1];
		for (int identifier = 0; identifier < saveData.lootedChests.Length; identifier++)
		{
			tempIdentifiers[identifier] = saveData.lootedChests[identifier];
		}
		tempIdentifiers[saveData.lootedChests.Length] = objectIdentifier;
		saveData.lootedChests = tempIdentifiers;
		
		// Test to see if we should give out that achievement
		AchievementsController.AllChestsLooted(saveData.lootedChests.Length);
	}
	#endregion

	#region Save Found POIs

	public static bool IsPOIFound(string objectIdentifier)
	{
		if (foundPOIData.FoundPOIObjects == null) return false;

		foreach (string curIdentifier in foundPOIData.FoundPOIObjects)
		{
			if (curIdentifier == objectIdentifier)
				return true;
		}

		return false;
	}
	
	public static void StorePOIFound(string objectIdentifier)
	{
		// If there isn't an array of identifiers, create it!
		if (foundPOIData.FoundPOIObjects == null)
		{
			foundPOIData.FoundPOIObjects = new string[0];
		}
		
		// Create a new array which is one element larger, copy the identifiers, and add the new one in before copying back into the original array
		string[] tempIdentifiers = new string[foundPOIData.FoundPOIObjects.Length + 1];
		for (int identifier = 0; identifier < foundPOIData.FoundPOIObjects.Length; identifier++)
		{
			tempIdentifiers[identifier] = foundPOIData.FoundPOIObjects[identifier];
		}
		tempIdentifiers[foundPOIData.FoundPOIObjects.Length] = objectIdentifier;
		foundPOIData.FoundPOIObjects = tempIdentifiers;
		
		// Save to file
		SaveFoundPOIData();
		
		// Test to see if we should give out that achievement
		AchievementsController.FoundAllPOIs(foundPOIData.FoundPOIObjects.Length);
	}
	#endregion

	#region Save Disabled Waypoints

	/// <summary>
	/// Waypoints are enabled unless listed; a null list means all waypoints are enabled.
	/// </summary>
	public static bool IsWaypointEnabled(string waypointIdentifier)
	{
		// Get list of saved disabled waypoints
		List<string> waypointList = new List<string>();
		
		// If disabled waypoints exists, load the disabled identifiers
		if (saveData.disabledWaypoints != null)
		{
			waypointList.AddRange(saveData.disabledWaypoints);
		}
		
		// Check if the identifier has been disabled
		return !waypointList.Contains(waypointIdentifier);
	}
	
	public static void AddToDisabledWaypoints(string waypointIdentifier)
	{
		// Get list of saved disabled waypoints
		List<string> waypointList = new List<string>();
		
		// If disabled waypoints exists, load the disabled identifiers
		if (saveData.disabledWaypoints != null)
		{
			waypointList.AddRange(saveData.disabledWaypoints);
		}
		
		// Add new waypoint to the list
		if (!waypointList.Contains(waypointIdentifier))
		{
			waypointList.Add(waypointIdentifier);
		}
		
		saveData.disabledWaypoints = waypointList.ToArray();
	}
	
	public static void RemoveFromDisabledWaypoints(string waypointIdentifier)
	{
		// Get list of saved disabled waypoints
		List<string> waypointList = new List<string>();
		
		// If disabled waypoints exists, load the disabled identifiers
		if (saveData.disabledWaypoints != null)
		{
			waypointList.AddRange(saveData.disabledWaypoints);
		}

		// Removes only the first match; absent identifiers leave the list unchanged.
		waypointList.Remove(waypointIdentifier);
		
		saveData.disabledWaypoints = waypointList.ToArray();
	}
	#endregion

	#region Sword and weapon functions

	public static bool IsSwordSelected
	{
		get
		{
			return saveData.isSwordSelected;
		}
		set
		{
			saveData.isSwordSelected = value;
			// Posts on every assignment, even when the value does not change, unlike the special
			// attack selections.
			NotificationCenter.PostNotification(NotificationSwordSelectedChanged);
		}
	}

	// FOLLOWING METHODS SHOULD BE USED OUTSIDE OF PLAYER CONTROLLER //
	// Used to set the sword selected state and post a notification
	// 
	// @param forceEquip when true ignores state/animations of the player
	// @return if the attempt was successful, otherwise returns false
	public static bool AttemptToSelectSword(bool forceEquip = false)
	{
		if (!IsSwordFound)
			return false;
		
		// Already holding the sword counts as failure, so callers can tell whether a switch
		// happened.
		if (saveData.isSwordSelected)
			return false;
		
		// Without forceEquip, the switch is refused while attacking, sneaking, in dialog, with
		// controls disabled or mid-switch.
		if (!forceEquip && (Singleton<CharactersController>.Instance.player.IsAttacking() || Singleton<CharactersController>.Instance.player.IsSneaking()))
			return false;

		if (!forceEquip && (PlayerMotionScript.isInDialog || !Singleton<GameState>.Instance.EnableControls))
			return false;

		if (!forceEquip && Singleton<CharactersController>.Instance.player.IsSwitchingWeapon()) 
			return false;
		
		saveData.isSwordSelected = true;
		NotificationCenter.PostNotification(NotificationSwordSelectedChanged);
		
		return true;
	}

	// FOLLOWING METHODS SHOULD BE USED OUTSIDE OF PLAYER CONTROLLER //
	// Used to set the fists selected state and post a notification
	//
	// @param forceEquip when true ignores state/animations of the player
	// @return if the attempt was successful, otherwise returns false
	public static bool AttemptToSelectFists(bool forceEquip = false)
	{
		if (!saveData.isSwordSelected)
			return false;

		if (!forceEquip && (Singleton<CharactersController>.Instance.player.IsAttacking() || Singleton<CharactersController>.Instance.player.IsSneaking()))
			return false;

		if (!forceEquip && (PlayerMotionScript.isInDialog || !Singleton<GameState>.Instance.EnableControls))
			return false;

		if (!forceEquip && Singleton<CharactersController>.Instance.player.IsSwitchingWeapon()) 
			return false;

		saveData.isSwordSelected = false;
		NotificationCenter.PostNotification(NotificationSwordSelectedChanged);

		return true;
	}

	public static int SelectedSpecialFistAttack
	{
		get
		{
			return saveData.selectedSpecialFistAttack;
		}
		set
		{
			int oldValue = saveData.selectedSpecialFistAttack;
			saveData.selectedSpecialFistAttack = value;

			// Notifies only on an actual change.
			if(oldValue != value)
				NotificationCenter.PostNotification(NotificationSelectedSpecialFistAttackChanged);
		}
	}

	public static int SelectedSpecialSwordAttack
	{
		get
		{
			return saveData.selectedSpecialSwordAttack;
		}
		set
		{
			int oldValue = saveData.selectedSpecialSwordAttack;
			saveData.selectedSpecialSwordAttack = value;

			if(oldValue != value)
				NotificationCenter.PostNotification(NotificationSelectedSpecialSwordAttackChanged);
		}
	}

	#endregion

	#region Player Weapons/Specials/Upgrades

	public static bool IsSpecialUnlocked(int special)
	{
		// Specials are kept in an array of 8; out-of-range indexes read as false and writes are
		// ignored.
		if (special < 0 || special >= 8)
			return false;

		return UnlockedSpecials[special];
	}

	public static void SetSpecialUnlocked(int special, bool value = true)
	{
		if (special < 0 || special >= 8)
			return;
		
		saveData.UnlockedSpecials[special] = value;

		NotificationCenter.PostNotification("NotificationUpdatedUnlocks", Singleton<CharactersController>.Instance.player);
	}

	public static bool IsSpecialBought(int special)
	{
		if (special < 0 || special >= 8)
			return false;

		return BoughtSpecials[special];
	}

	public static void SetSpecialBought(int special, bool value = true)
	{
		if (special < 0 || special >= 8)
			return;

		if (Singleton<CharactersController>.Instance.player != null)
		{
			string attack = string.Empty;
			// Specials 0 to 3 index specialFistAttacks and 4 to 7 index specialSwordAttacks at
			// special - 4, e.g. 6 maps to sword attack 2.
			if (special <= 3)
			{
				attack = Singleton<CharactersController>.Instance.player.data.specialFistAttacks[special].name;
			}
			else 
			{
				attack = Singleton<CharactersController>.Instance.player.data.specialSwordAttacks[special - 4].name;
			}
			AnalyticsWrapper.OnUnlockAttack(attack);
		}

		// Both selections take the same place within their own weapon's list, so buying sword
		// special 5 first sets both selections to 1.
		if (SelectedSpecialFistAttack == -1)
		{
			SelectedSpecialFistAttack = special % 4;
		}
		
		if (SelectedSpecialSwordAttack == -1)
		{
			SelectedSpecialSwordAttack = special % 4;
		}
		
		// Only specials 5 to 7 mark the sword found and equip armor; special 4 indexes the sword
		// list but does not trigger this.
		if (special > 4 && !IsSwordFound)
		{
			IsSwordFound = true;
			IsArmorEquipped = true;
			
			if (Singleton<CharactersController>.Instance.player != null)
			{
				Singleton<CharactersController>.Instance.player.GetComponent<PlayerMotionScript>().SetArmorEquipped(IsArmorEquipped);
				
				NotificationCenter.PostNotification(SelectedWeaponViewController.NotificationUpdateWeaponTextures, Singleton<CharactersController>.Instance.player);
			}
		}

		// Stored after the notifications above but before the ones below, so listeners of
		// NotificationUpdatedUnlocks see the new bought state.
		saveData.BoughtSpecials[special] = value;

		if (Singleton<CharactersController>.Instance.player != null)
		{
			NotificationCenter.PostNotification("NotificationUpdatedUnlocks", Singleton<CharactersController>.Instance.player);

			// Use userInfo to note which special got bought
			Hashtable info = new Hashtable();
			info["boughtID"] = special;
			NotificationCenter.PostNotification("NotificationBoughtSpecial", Singleton<CharactersController>.Instance.player, info);
		}

		CheckUpgradesAchievements();
	}

	public static bool IsBonusUnlocked(int bonus)
	{
		// Bonuses are kept in an array of 4 with the same range rule as specials.
		if (bonus < 0 || bonus >= 4)
			return false;

		return UnlockedBonuses[bonus];
	}

	public static void SetBonusUnlocked(int bonus, bool value = true)
	{
		if (bonus < 0 || bonus >= 4)
			return;
			
		if (Singleton<CharactersController>.Instance.player != null)
		{
			string upgrade = Singleton<CharactersController>.Instance.player.data.upgrades[bonus].name;
			AnalyticsWrapper.OnUnlockUpgrade(upgrade);
		}

		saveData.UnlockedBonuses[bonus] = value;
		
		if (Singleton<CharactersController>.Instance.player != null)
		{
			NotificationCenter.PostNotification("NotificationUpdatedUnlocks", Singleton<CharactersController>.Instance.player);
		}
	}

	public static bool IsBonusBought(int bonus)
	{
		if (bonus < 0 || bonus >= 4)
			return false;

		return BoughtBonuses[bonus];
	}

	public static void SetBonusBought(int bonus, bool value = true)
	{
		if (bonus < 0 || bonus >= 4)
			return;

		saveData.BoughtBonuses[bonus] = value;
		
		NotificationCenter.PostNotification("NotificationUpdatedUnlocks", Singleton<CharactersController>.Instance.player);

		CheckUpgradesAchievements();
	}
	
	private static void CheckUpgradesAchievements()
	{
		// Index 1 of the bonuses is the max health upgrade; buying it awards that achievement on
		// every later check too.
		if (saveData.BoughtBonuses[1])
			AchievementsController.AwardAchievement("achievement_upgrade_maxhp");
		
		bool allItems = true;
		// All eight specials and all four bonuses must be bought for the all-upgrades achievement;
		// the first gap clears the flag.
		for (int i = 0; i < saveData.BoughtSpecials.Length; i++)
		{
			if (!saveData.BoughtSpecials[i])
			{
				allItems = false;
				break;
			}
		}
		
		for (int i = 0; i < saveData.BoughtBonuses.Length; i++)
		{
			if (!saveData.BoughtBonuses[i])
			{
				allItems = false;
				break;
			}
		}
		
		if (allItems)
			AchievementsController.AwardAchievement("achievement_upgrade_all");
	}

	#endregion

	#region Reset and Save/Load Functions

	public static void Reset()
	{
		IsArmorEquipped = false;
		IsSwordFound = false;
		
		QuickAttackUnlocked = false;

		UnlockedSpecials = new bool[8];

		UnlockedBonuses = new bool[4];

		BoughtSpecials = new bool[8];

		BoughtBonuses = new bool[4];

		MapIconVisibilities = new bool[] {true, true, false, true, true};

		BefriendedWyerd = false;
		IsFollowerWyerd = false;
		IsPassiveWyerd = false;

		MainMissionTalkToName = string.Empty;

		AllowedConversationCategories = null;

		GoldCurrency = 0;
		
		// Everything assigned above lands on the old saveData and is discarded here, so the fresh
		// SaveData keeps only its own defaults; only the two selections below and fogTexture are
		// set on the new object.
		saveData = new SaveData();
		
		// -1 means no special selected yet; SetSpecialBought treats -1 as the cue to select the
		// first special bought.
		SelectedSpecialFistAttack = -1;
		
		SelectedSpecialSwordAttack = -1;

		fogTexture = null;
	}

	public static string GetSaveData()
	{
		// Position and a point one unit ahead of the player are saved as strings and parsed back
		// with Util.GetVector3 on load.
		saveData.position = Singleton<CharactersController>.Instance.player.transform.position.ToString();
	    saveData.mouseTargetPosition = (Singleton<CharactersController>.Instance.player.transform.position + Singleton<CharactersController>.Instance.player.transform.forward).ToString();

		// Serialize it
		return JsonUtil.ToJson(saveData);
	}

	public static void LoadData(string json)
	{
		try
		{
			saveData = JsonUtil.FromJson<SaveData>(json);
		}
		catch
		{
			// A parse failure falls back to a fresh state, but the position strings parsed next
			// then come from the new SaveData's defaults.
			Reset();
		}

		// These are only staged here; SetupPlayerToSaveData applies them to the player once it
		// exists.
		LastSavePoint = Util.GetVector3(saveData.position);
		LastSaveTarget = Util.GetVector3(saveData.mouseTargetPosition);
		
		// Found POIs live in their own file, not in the savegame JSON, so they survive Reset and
		// are loaded separately.
		LoadFoundPOIs();
	}
	
	public static void LoadFoundPOIs()
	{
		// Get the path to save to
		string savePath = PlayerValues.FoundPOISavePath;
		
		// Declare variable used to store savedata
		string fileContents = string.Empty;
		
		// If the save file doesn't exist, stop here. This means there isn't any saved POI data
		if (!File.Exists(savePath))
			return;
		
		// Read savedata from file
		try
		{
			using (StreamReader reader = new StreamReader(savePath))
			{
				// Only the first line is read; SaveFoundPOIData writes the JSON as a single line.
				fileContents = reader.ReadLine();
			}
		}
		catch (Exception exception)
		{
			Debug.LogError("There was an error in loading process with the exception: " + exception.ToString());
			return;
		}

		// An empty first line keeps the current POI data.
		if (string.IsNullOrEmpty(fileContents))
			return;

		// Deserialize it if it's not empty
		try
		{
			foundPOIData = JsonUtil.FromJson<FoundPOIs>(fileContents);
		}
		catch (Exception)
		{
			ResetFoundPOIs();
		}
	}
	
	public static void SaveFoundPOIData()
	{
		// Get the path to save to
		string savePath = FoundPOISavePath;
		
		// Serialize data to save...
		try
		{
			string json = JsonUtil.ToJson(foundPOIData);
			
		    // ...and save it to a file
			using (StreamWriter outfile = new StreamWriter(savePath))
			{
				outfile.WriteLine(json);
			}
		}
		catch (Exception exception)
		{
			Debug.LogError("There was an error in saving process with the exception: " + exception.ToString());
		}
	}
	
	private static void ResetFoundPOIs()
	{
		foundPOIData.FoundPOIObjects = null;
	}
	
	public static void SetupPlayerToSaveData()
	{
		// Setup Player
		Player player = Singleton<CharactersController>.Instance.player;
		if (player != null)
		{
			PlayerMotionScript playerScript = player.GetComponent<PlayerMotionScript>();
			if (playerScript != null)
			{
				playerScript.EnableSword(IsSwordFound);
				playerScript.SetWeapon(IsSwordFound, true);
				playerScript.SetArmorEquipped(IsArmorEquipped);
				
				// The agent is warped before the transform is set, so navigation and transform
				// agree on the spawn point.
				playerScript.WarpAgentToPosition(LastSavePoint);
			}
			
			player.transform.position = LastSavePoint;
			
			MouseMotionController mouseMotion = player.GetComponent<MouseMotionController>();
			if (mouseMotion != null)
			{
				mouseMotion.MouseTarget.position = LastSaveTarget;
			}
			
			// Set Player Camera
			PlayerCamera playerCamera = Singleton<CharactersController>.Instance.playerCamera;
			if (playerCamera != null)
			{
				// Makes the camera jump to the restored position instead of moving there.
				playerCamera.nextPosChangeInstant = true;
			}
		}
	}
	#endregion
	#endregion
	
	#region Mouse Control Functions
	public static bool IsMouseHidden = false;
	public static ControllerType ActiveControllerType = ControllerType.KeyboardMouse;
	#endregion
}
