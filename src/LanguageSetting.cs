using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One language: its name, the name the settings menu shows, its fonts, its localization file
/// under CotDLocalization/ and the system language it stands for.
/// </summary>
[Serializable]
public class LanguageSetting
{
	public string name;
	public string settingsName;
	public List<Font> fonts = new List<Font>();
	public string filePath;
	public SystemLanguage unityRepresentative;
}
