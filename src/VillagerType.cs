/// <summary>
/// What kind of villager a villager is; main characters keep all their conversations.
/// </summary>
public enum VillagerType
{
	Generic,
	MainCharacter
}
