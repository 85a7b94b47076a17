/// <summary>
/// The game's languages as the save stores them; a new save means English.
/// </summary>
public enum Language : int
{
	ENGLISH = 0,
	FRISIAN = 1
}
