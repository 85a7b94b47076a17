using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The languages the game offers and how many font slots each must fill.
/// </summary>
public class LocalizationSettings : ScriptableObject
{
	public List<LanguageSetting> languageSettings = new List<LanguageSetting>();
	public int numberOfFonts;
}
