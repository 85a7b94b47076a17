/*
 * Defines the lobby operations a platform can offer, with base versions that fail straight away.
 * Each one reports failure through its callback before returning false or null, and IsAvailable is
 * false. TrySetLobbyGameServer is built on TrySetLobbyData, so a platform that overrides only
 * TrySetLobbyData also gets game-server storage.
 */
using UnityEngine;

namespace ZENTAVIO
{
    public class BaseLobbyProvider
    {
        public delegate void LobbyAction(ulong lobbyIdentifier, bool didSucceed);
        public delegate void OnLobbyDataRetrieved(ulong lobbyIdentifier, bool didSucceed, string key, string value);
        public delegate void OnLobbyGameServerRetrieved(ulong lobbyIdentifier, bool didSucceed, string ipAddress, ushort port);

        /// <summary>
        /// Lobby id passed to the create callback when no lobby was made.
        /// </summary>
        public const ulong Lobby_None = 0ul;

        public virtual bool IsAvailable
        {
            get { return false; }
        }


        public virtual bool TryCreateLobby(LobbyType lobbyType, int maxNumberOfPlayers, LobbyAction callback)
        {
            if (callback != null)
            {
                callback(Lobby_None, false);
            }
            return false;
        }

        public virtual bool TryJoinLobby(ulong lobbyIdentifier, LobbyAction callback)
        {
            if (callback != null)
            {
                callback(lobbyIdentifier, false);
            }
            return false;
        }

        public virtual void LeaveLobby(ulong lobbyIdentifier)
        {
            // No default implementation.
        }
        

        public virtual bool TrySetLobbyData(ulong lobbyIdentifier, string key, string value, LobbyAction callback)
        {
            if (callback != null)
            {
                callback(lobbyIdentifier, false);
            }
            return false;
        }

        public virtual bool TrySetLobbyGameServer(ulong lobbyIdentifier, string ipAddress, ushort port, LobbyAction callback)
        {
            // The address is stored under "remoteIp" and the port under "port" as decimal text,
            // each written without a callback. The caller's callback fires once: with false at the
            // first failed write, or with true after both writes succeed.
            bool ipResult = TrySetLobbyData(lobbyIdentifier, "remoteIp", ipAddress, null);
            if (!ipResult)
            {
                if (callback != null)
                {
                    callback(lobbyIdentifier, false);
                }
                return false;
            }

            bool portResult = TrySetLobbyData(lobbyIdentifier, "port", port.ToString(), null);
            if (!portResult)
            {
                if (callback != null)
                {
                    callback(lobbyIdentifier, false);
                }
                return false;
            }

            if (callback != null)
            {
                callback(lobbyIdentifier, true);
            }
            return true;
        }


        /// <summary>
        /// Returns null in this base version; the callback receives the requested key with a null
        /// value.
        /// </summary>
        public virtual string TryGetLobbyData(ulong lobbyIdentifier, string key, OnLobbyDataRetrieved callback)
        {
            if (callback != null)
            {
                callback(lobbyIdentifier, false, key, null);
            }
            return null;
        }

        public virtual bool TryGetLobbyGameServer(ulong lobbyIdentifier, OnLobbyGameServerRetrieved callback)
        {
            if (callback != null)
            {
                callback(lobbyIdentifier, false, null, 0);
            }
            return false;
        } 
    }
}
