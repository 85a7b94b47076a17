/*
 * Holds an objective's name and localization key, both set by its constructor.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class MissionObjective
{
    public string Name { get; set; }
    public string LocalizationKey { get; set; }

	public MissionObjective(string name, string key)
	{
        Name = name;
        LocalizationKey = key;
	}
}
