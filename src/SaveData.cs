/*
 * Plain data records of saved progress: positions as "x,y,z" strings, equipment and story flags,
 * per-slot bought and unlocked arrays, currency, weapon selections and looted object lists.
 */
using System;

public class FoundPOIs
{
	public string[] FoundPOIObjects;
}

public class SaveData
{
	public Language selectedLanguage;
	public string position = "0,0,0";
	public string mouseTargetPosition = "0,0,0";
	public bool isArmorEquipped;
	public bool isSwordFound;
	public bool quickAttackUnlocked;
	public String[] AllowedConversationCategories;
	/// <summary>
	/// Eight special slots and four bonus slots, the same counts the Player debug hotkeys set.
	/// </summary>
	public bool[] BoughtSpecials = new bool[8];
	public bool[] BoughtBonuses = new bool[4];
	public bool befriendedWyerd = false;
	public bool isFollowerWyerd = false;
	public bool isPassiveWyerd = false;
	public bool isRaining = false;
	public string musicTrackName = string.Empty;
	public bool[] UnlockedSpecials = new bool[8];
	public bool[] UnlockedBonuses = new bool[4];
	public bool[] mapIconVisibilities = { true, true, true, true, true }; 
	public int goldCurrency = 0;
	public bool canTrade = false;
	public bool isSwordSelected;
	/// <summary>
	/// -1 means no special chosen, the same value the Player selection getters treat as falling
	/// back or null.
	/// </summary>
	public int selectedSpecialFistAttack = -1;
	public int selectedSpecialSwordAttack = -1;
	public String[] disabledWaypoints;
	public String[] lootedObjects = new String[0];
	public String[] lootedChests = new String[0];
	public bool spawnWanderVillagers = true;
	public String MainMissionTalkToName = String.Empty;
	public bool didFinishDemo = false;
}
