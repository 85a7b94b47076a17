using System;

/// <summary>
/// One localized text: its key and its translation.
/// </summary>
[Serializable]
public class DataLocalizationRow
{
	public string key;
	public string translation;
}
