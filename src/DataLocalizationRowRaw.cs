using System;

/// <summary>
/// A row of a localization file as it is stored: the row wrapped in DataLocalizationRowData.
/// </summary>
[Serializable]
public class DataLocalizationRowRaw
{
	public DataLocalizationRow DataLocalizationRowData;
}
