/*
 * Static helpers for the local IP address and for the public one as reported by a web service,
 * which is cached for refreshThreshold seconds. Each remote lookup creates a temporary helper
 * object that runs the download as a coroutine and destroys itself when done. The static cache
 * fields are updated from the helper's callback. Conversions between dotted strings and uint
 * values, and thin wrappers over Network.RemoveRPCs, complete the class.
 */
using UnityEngine;
using System;
using System.Net;
using System.Collections;

public static class TSNetwork
{
    public delegate void StringIPDelegate(string ipAddress);
    public delegate void UIntIPDelegate(uint ipAddress);

    static string IPAddressURL = "http://bot.whatismyipaddress.com/";
    static double refreshThreshold = 300.0; // 300 seconds = 5 minutes

    static string cachedRemoteIPAddress = String.Empty;
    /// <summary>
    /// MinValue makes the first age check very large, so the first lookup always downloads.
    /// </summary>
    static DateTime lastRefreshTime = DateTime.MinValue;

    public static string LocalIPAddress
    {
        get { return Network.player.ipAddress; }
    }

    public static uint LocalIPAddressUInt
    {
        get { return IPStringToUInt(Network.player.ipAddress); }
    }
    
    public static string CachedRemoteIPAddress
    {
        get { return cachedRemoteIPAddress; }
    }

    public static uint CachedRemoteIPAddressUInt
    {
        get {
            if (!String.IsNullOrEmpty(cachedRemoteIPAddress))
                return IPStringToUInt(cachedRemoteIPAddress);

            return 0;
        }
    }

    public static double TimeSinceLastRefresh
    {
        get { return (DateTime.Now - lastRefreshTime).TotalSeconds; }
    }

    public static Coroutine GetRemoteIPAddress(StringIPDelegate callback, bool forceRefresh = false)
    {
        if(callback == null)
            return null;

        // Within the threshold the cached string is returned at once and no coroutine runs, so the
        // return value is null.
        if (!forceRefresh && TimeSinceLastRefresh < refreshThreshold)
        {
            callback.Invoke(cachedRemoteIPAddress);
            return null;
        }

        return TSNetworkRequest.RequestRemoteIP((ipAddress) => {
            cachedRemoteIPAddress = ipAddress;
            // A failed download stores an empty string but keeps the old timestamp. If that
            // timestamp is still fresh, as after a forced refresh, later calls return the empty
            // cache until it expires.
            if (!String.IsNullOrEmpty(ipAddress))
                lastRefreshTime = DateTime.Now;
            callback.Invoke(ipAddress);
        });
    }

    public static Coroutine GetRemoteIPAddress(UIntIPDelegate callback, bool forceRefresh = false)
    {
        if (callback == null)
            return null;

        if (!forceRefresh && TimeSinceLastRefresh < refreshThreshold)
        {
            // The cache can be empty inside the threshold after a failed forced refresh, so the
            // callback gets 0 when there is no address.
            if (!String.IsNullOrEmpty(cachedRemoteIPAddress))
            {
                uint ipAddress = IPStringToUInt(cachedRemoteIPAddress);
                callback.Invoke(ipAddress);
            } else {
                callback.Invoke(0);
            }

            return null;
        }

        return TSNetworkRequest.RequestRemoteIP((ipAddress) => {
            cachedRemoteIPAddress = ipAddress;
            if (!String.IsNullOrEmpty(cachedRemoteIPAddress))
            {
                lastRefreshTime = DateTime.Now;

                uint ipValue = IPStringToUInt(cachedRemoteIPAddress);
                callback.Invoke(ipValue);
            } else {
                callback.Invoke(0);
            }
        });
    }

    public static Coroutine RefreshRemoteIPAddress(bool forceRefresh = false)
    {
        // Fills the cache ahead of time, and returns null while the cache is still fresh.
        if (!forceRefresh && TimeSinceLastRefresh < refreshThreshold)
            return null;

        return TSNetworkRequest.RequestRemoteIP((ipAddress) => {
            cachedRemoteIPAddress = ipAddress;
            if(!String.IsNullOrEmpty(ipAddress))
                lastRefreshTime = DateTime.Now;
        });
    }

    public static uint IPStringToUInt(string ipAddress)
    {
        IPAddress address = IPAddress.Parse(ipAddress);
        byte[] octets = address.GetAddressBytes();

        // Convert endianness of bytes
        Array.Reverse(octets);

        // IPAddress gives the bytes in dotted order. After the reverse, BitConverter on a
        // little-endian machine reads the first octet as the most significant byte, so the uint
        // sorts in dotted order.
        return BitConverter.ToUInt32(octets, 0);
    }

    public static string IPUIntToString(uint ipAddress)
    {
        // The inverse of IPStringToUInt: the uint's bytes are reversed back into dotted order
        // before the address is built.
        byte[] octets = System.BitConverter.GetBytes(ipAddress);

        // Convert endianness of bytes
        Array.Reverse(octets);

        return new IPAddress(octets).ToString();
    }

    public static void RemoveRPCs(NetworkViewID viewId)
    {
        Network.RemoveRPCs(viewId);
    }

    public static void RemoveRPCs(NetworkPlayer networkPlayer)
    {
        Network.RemoveRPCs(networkPlayer);
    }

    public static string GetMessageForError(NetworkConnectionError connectionError)
    {
        string message = "";

        switch(connectionError)
        {
            case NetworkConnectionError.NoError:
                break;
        }

        return message;
    }

    /// <summary>
    /// A static class can't run coroutines, so each request gets its own new GameObject with this
    /// component to host one.
    /// </summary>
    private class TSNetworkRequest : MonoBehaviour
    {
        public static Coroutine RequestRemoteIP(StringIPDelegate callback)
        {
            GameObject go = new GameObject("TSNetworkRequest");
            TSNetworkRequest request = go.AddComponent<TSNetworkRequest>();

            return request.GetRemoteIPAddress(callback);
        }

        Coroutine GetRemoteIPAddress(StringIPDelegate callback)
        {
            if(callback == null)
            {
                Destroy(this.gameObject);
                return null;
            }

            return StartCoroutine(GetRemoteIPAddressRoutine(callback));
        }

        IEnumerator GetRemoteIPAddressRoutine(StringIPDelegate callback)
        {
            WWW www = new WWW(IPAddressURL);
            yield return www;
            
            // Any download error is reported as an empty string, which callers treat as having no
            // address.
            if(!string.IsNullOrEmpty(www.error))
            {
                if(callback != null)
                    callback.Invoke(String.Empty);
            }
            else
            {
                if(callback != null)
                    callback.Invoke(www.text);
            }
            
            // The helper object is destroyed after the callback, whether or not the download
            // failed.
            Destroy(this.gameObject);
        }
    }
}
