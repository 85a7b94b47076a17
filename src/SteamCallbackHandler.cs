using UnityEngine;
using Steamworks;
using ZENTAVIO;

/// <summary>
/// Listens for Steam lobby invites and starts joining a friend's co-op session.
/// </summary>
public class SteamCallbackHandler : MonoBehaviour 
{
    #region fields
    private Callback<GameLobbyJoinRequested_t> m_GameLobbyJoinRequested;
    #endregion

    #region functions
    void OnEnable()
    {
        m_GameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnGameLobbyJoinRequested);
    }

    void OnDisable()
    {
        // Unregistering on disable stops Steam calling back into a disabled or destroyed handler.
        m_GameLobbyJoinRequested.Unregister();
        m_GameLobbyJoinRequested = null;
    }

    private void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t param)
    {
        // Invites are ignored outside the main menu so an active mission is not interrupted.
        if(Application.loadedLevelName != "Main_Menu") 
        {
			return;
		}
		
		PSI.Instance.Lobby.TryJoinLobby(param.m_steamIDLobby.m_SteamID, OnLobbyJoined);
    }
	
	private void OnLobbyJoined(ulong lobbyIdentifier, bool didSucceed)
	{
		if(didSucceed)
		{
		    ConnectToLobby(lobbyIdentifier);
		}
	}
	
	private void ConnectToLobby(ulong lobbyIdentifier)
	{
		PSI.Instance.Lobby.TryGetLobbyGameServer(lobbyIdentifier, OnGetLobbyGameServerData);
	}
	
	private void OnGetLobbyGameServerData(ulong lobbyIdentifier, bool didSucceed, string ipAddress, ushort port)
	{
		if(!didSucceed) 
        {
			return;
		}
		
		// Local Network Check:  If Both clients are on the same lan, don't function on public ip address to connect.
        // Instead use the client's local ip address.  This will allow for co-op while on lan and off company wifi.
		TSNetwork.GetRemoteIPAddress((remoteIp) =>
		{
			string lanIpAddress = PSI.Instance.Lobby.TryGetLobbyData(lobbyIdentifier, "lanIP", null);
			// Expects an IPv4 address with at least three dots; a missing lanIP value throws here.
			string[] remoteLanIP = lanIpAddress.Split('.');
			string[] localLanIp = TSNetwork.LocalIPAddress.Split('.');

			if(ipAddress == remoteIp && remoteLanIP[0] == localLanIp[0] && remoteLanIP[1] == localLanIp[1] && remoteLanIP[2] == localLanIp[2])
			{
				ipAddress = lanIpAddress;
			}
			
			// The resolved address is only kept in a local variable; the scene loads the same way
			// whether or not it changed.
			LoadLobby();
		}, false);
	}
	
	private void LoadLobby()
	{
		Application.LoadLevel("ConnectToServerScene");
	}
	#endregion
}
