// Stand-in for ClockStone's AudioController: plays items by id without a sound device, keeping the music track, the playing sounds, category volumes and the global volume.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
	/// <summary>
	/// No audio clips here: a sound plays for a fixed length, music loops over a fixed length.
	/// </summary>
	internal const float SoundLength = 2f;
	internal const float MusicLength = 60f;
	internal const string MusicCategory = "Music";
	internal const string SfxCategory = "SFX";

	static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
	static readonly List<AudioObject> playing = new List<AudioObject>();
	static readonly Stack<AudioObject> pool = new Stack<AudioObject>();
	static AudioObject music;
	static float globalVolume = 1f;

	public static AudioObject Play(string audioID)
	{
		return Play(audioID, null, Vector3.zero);
	}

	public static AudioObject Play(string audioID, Transform parentObj)
	{
		return Play(audioID, parentObj, parentObj != null ? parentObj.position : Vector3.zero);
	}

	public static AudioObject Play(string audioID, Vector3 worldPosition)
	{
		return Play(audioID, null, worldPosition);
	}

	static AudioObject Play(string audioID, Transform parent, Vector3 position)
	{
		if (string.IsNullOrEmpty(audioID))
			return null;
		// a sound belongs to the longest known category its id starts with (PlayerFootstepsDirt to PlayerFootsteps), else to SFX
		string category = SfxCategory;
		int matched = 0;
		foreach (string name in categoryVolumes.Keys)
		{
			if (name != MusicCategory && name.Length > matched && audioID.StartsWith(name, StringComparison.Ordinal))
			{
				category = name;
				matched = name.Length;
			}
		}
		return Begin(audioID, category, false, parent, position);
	}

	public static AudioObject PlayMusic(string audioID)
	{
		if (string.IsNullOrEmpty(audioID))
			return null;
		StopMusic();
		music = Begin(audioID, MusicCategory, true, null, Vector3.zero);
		return music;
	}

	public static void StopMusic(float fadeOut = 0f)
	{
		AudioObject current = music;
		music = null;
		if (current != null)
			current.Stop(fadeOut);
	}

	public static void Stop(string audioID, float fadeOut = 0f)
	{
		foreach (AudioObject obj in Playing())
			if (obj.audioID == audioID)
				obj.Stop(fadeOut);
	}

	public static void StopCategory(string category, float fadeOut = 0f)
	{
		foreach (AudioObject obj in Playing())
			if (obj.category == category || category == SfxCategory && obj.category != MusicCategory)
				obj.Stop(fadeOut);
	}

	public static bool IsPlaying(string audioID)
	{
		return Playing().Exists(obj => obj.audioID == audioID);
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		categoryVolumes[name] = volume;
	}

	public static float GetCategoryVolume(string name)
	{
		float volume;
		if (!categoryVolumes.TryGetValue(name, out volume))
			categoryVolumes[name] = volume = 1f;
		return volume;
	}

	public static void SetGlobalVolume(float volume)
	{
		globalVolume = volume;
	}

	/// <summary>
	/// the factor the category (and SFX over its sub-categories) and the global volume give an item
	/// </summary>
	internal static float VolumeFactor(string category)
	{
		float volume = GetCategoryVolume(category) * globalVolume;
		if (category != SfxCategory && category != MusicCategory)
			volume *= GetCategoryVolume(SfxCategory);
		return volume;
	}

	/// <summary>
	/// the played objects still alive (a sound attached to a destroyed object went with it)
	/// </summary>
	static List<AudioObject> Playing()
	{
		playing.RemoveAll(obj => obj == null);
		return new List<AudioObject>(playing);
	}

	static AudioObject Begin(string audioID, string category, bool loop, Transform parent, Vector3 position)
	{
		AudioObject obj = null;
		while (obj == null && pool.Count > 0)
			obj = pool.Pop();
		if (obj == null)
		{
			var go = new GameObject(audioID);
			go.AddComponent<AudioSource>();
			obj = go.AddComponent<AudioObject>();
		}
		obj.name = audioID;
		obj.transform.parent = parent;
		obj.transform.position = position;
		if (parent == null)
			UnityEngine.Object.DontDestroyOnLoad(obj.gameObject);
		obj.gameObject.SetActive(true);
		obj.Begin(audioID, category, loop ? MusicLength : SoundLength, loop);
		playing.Add(obj);
		return obj;
	}

	/// <summary>
	/// a stopped object goes back to the pool; the next item played reuses it under its own name
	/// </summary>
	internal static void Release(AudioObject obj)
	{
		playing.Remove(obj);
		if (music == obj)
			music = null;
		pool.Push(obj);
	}
}
