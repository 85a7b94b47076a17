namespace ZENTAVIO
{
	/// <summary>
	/// who may join a lobby
	/// </summary>
	public enum LobbyType
	{
		Private,
		FriendsOnly,
		Public
	}
}
