/*
 * Serializable record for one dialogue line: the actor and conversant, their emotions and targets,
 * English and Frisian text, a camera look-at target, and an id with a link to the next entry.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class CDDialogEntry
{
    public CDActor Actor;
    public CDActor Conversant;
    public LocalizedDialogEntry localizedDialogEntry; // Dialogue text
    public string CameraLookAtTarget;
    public int Id = -1;

    public string EnglishDialogue = string.Empty;
    public string FrisianDialogue = string.Empty;

    public int NextDialogEntry = int.MinValue;
    public bool IsActorLeft = true;
    public string ActorEmotion = "Neutral";
    public string ConversantEmotion = "Neutral";
    public string ActorTarget = string.Empty;
    public string ConversantTarget = string.Empty;
    /// <summary>
    /// Reads the text from localizedDialogEntry on every access, and gives an empty string when
    /// none is assigned.
    /// </summary>
    public string Dialogue
    {
        get
        {
            if (localizedDialogEntry == null)
            {
                return string.Empty;
            }
            return localizedDialogEntry.GetText();
        }
    }

    public CDDialogEntry()
    {
    }
}
