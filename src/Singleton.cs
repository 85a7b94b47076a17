using UnityEngine;

/// <summary>
/// Base of the scene-wide managers: Instance finds the one that exists, or makes a GameObject with it,
/// and keeps it across level loads. While the application quits it gives null, so nothing is made again.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	/// <summary>
	/// set when the instance goes away with the application, so that a late caller doesn't recreate it
	/// </summary>
	private static bool applicationIsQuitting = false;

	public static T Instance
	{
		get
		{
			if (applicationIsQuitting)
				return null;

			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));

				if (instance == null)
				{
					GameObject singleton = new GameObject(typeof(T).ToString() + " (Singleton)");
					instance = singleton.AddComponent<T>();
				}

				DontDestroyOnLoad(instance.gameObject);
			}

			return instance;
		}
	}

	/// <summary>
	/// kept across level loads, the instance is only destroyed when the application quits
	/// </summary>
	public void OnDestroy()
	{
		if (instance == this)
			applicationIsQuitting = true;
	}
}
