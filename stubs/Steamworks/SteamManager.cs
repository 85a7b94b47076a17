// Stand-in for Steamworks.NET's SteamManager script: starts the in-memory Steam, keeps it across levels and pumps its callbacks.
using UnityEngine;
using Steamworks;

public class SteamManager : MonoBehaviour
{
	static SteamManager instance;
	bool initialized;

	/// <summary>
	/// True once a SteamManager has woken and SteamAPI is ready.
	/// </summary>
	public static bool Initialized
	{
		get { return instance != null && instance.initialized; }
	}

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		initialized = SteamAPI.Init();
	}

	void Update()
	{
		if (initialized)
		{
			SteamAPI.RunCallbacks();
		}
	}

	void OnDestroy()
	{
		if (instance != this)
		{
			return;
		}
		instance = null;
		if (initialized)
		{
			SteamAPI.Shutdown();
		}
	}
}
