/*
 * Loads and serves the game's dialog data. Actors and conversations are read from the Dialogs XML
 * resource, and each dialog entry is paired with its localized text from the Dialogs_Localization
 * JSON resource. The results are kept in dictionaries keyed by actor id and conversation title.
 * Awake loads everything and subscribes to language changes, which reload all data only when the
 * language actually differs. Static accessors forward to the singleton instance and return null
 * when none exists; others build mission, objective and area-title containers from localization
 * keys or lazily load cutscene subtitles.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.Linq;

[Serializable()]
public class CDActor
{
	public bool IsPlayer = false;
	/// <summary>
	/// -1 is only the default; LoadDialogXML always sets it from the XML actor.
	/// </summary>
	public int Id = -1;
	public string Name = string.Empty;
}

[Serializable()]
public class CDConversation
{
	public string Title = string.Empty;
	public string ConversationTarget = string.Empty;
	/// <summary>
	/// Keyed by entry id; each entry's NextDialogEntry holds its first outgoing link's destination
	/// id, or int.MinValue when it has no link.
	/// </summary>
	public Dictionary<int, CDDialogEntry> DialogEntries { get; set; }
    public bool useSpecificPosition = false;
}

public class DialogCenter : Singleton<DialogCenter>
{
    public const string NotificationOnLanguageChanged = "NotificationOnLanguageChanged";

	/// <summary>
	/// Static, so the current language is shared by all readers; OnlanguageChanged compares against
	/// it to skip redundant reloads.
	/// </summary>
	public static Language localizationLanguage { get; set; }
	/// <summary>
	/// Both dictionaries are created in LoadDialogXML and replaced on every reload, so lookups need
	/// Awake to have run first.
	/// </summary>
	private Dictionary<int, CDActor> dialogActors;
	private Dictionary<string, CDConversation> dialogConversation;

    public SOAreaTitles soAreaTitles;

    private SOCutsceneSubtitles cutsceneSubtitles;


    /// <summary>
    /// Get objective container
    /// </summary>
    public static MissionObjective GetObjectiveContainer(string objectiveName)
    {
        // Each static accessor forwards to the singleton and returns null when no instance exists,
        // so callers must handle null even for valid names.
        if (Singleton<DialogCenter>.Instance != null)
        {
            return Singleton<DialogCenter>.Instance.GetObjectiveContainerFromCenter(objectiveName);
        }

        return null;
    }


    /// <summary>
    /// Get Mission chapter container
    /// </summary>
    public static MissionChapter GetMissionChapterContainer(string missionName)
    {
        if (Singleton<DialogCenter>.Instance != null)
        {
            return Singleton<DialogCenter>.Instance.GetMissionChapterContainerFromCenter(missionName);
        }

        return null;
    }


    /// <summary>
    /// Get area title for the current level
    /// </summary>
    public static string GetAreaName(string levelName)
    {
        if (Singleton<DialogCenter>.Instance != null)
        {
            return Singleton<DialogCenter>.Instance.GetAreaNameFromCenter(levelName);
        }

        return null;
    }


    private string GetAreaNameFromCenter(string levelName)
    {
        string areaName = string.Empty;

        // Looping through all the area title groups
        foreach (SOAreaTitles.AreaTitle areaTitle in soAreaTitles.AreaTitles)
        {
            // Looping through all the scenes in this group
            foreach (string s in areaTitle.Scenes)
            {
                // Found a scene that matches
                if (LevelLoader.LoadedLevelName == s)
                {
                    // The key comes from LevelLoader.LoadedLevelName through SOAreaTitles.GetKey,
                    // prefixed with areatitles_.
                    string key = string.Format("areatitles_{0}", SOAreaTitles.GetKey(LevelLoader.LoadedLevelName));

                    areaName = Singleton<TSLocalization>.Instance.GetTranslation(key);
                }
            }

            // Stops at the first group that produced a non-empty translation; scanning the
            // remaining scenes within that group still continues.
            if (!string.IsNullOrEmpty(areaName))
            {
                break;
            }
        }

        return areaName;
    }


    /// <summary>
    /// Get dialog actor
    /// </summary>
    public static CDActor GetDialogActor(int id)
    {
        if (Singleton<DialogCenter>.Instance != null)
        {
            return Singleton<DialogCenter>.Instance.GetDialogActorFromCenter(id);
        }

        return null;
    }


    public static CDConversation GetConversation(string title)
    {
        if (Singleton<DialogCenter>.Instance != null)
        {
            return Singleton<DialogCenter>.Instance.GetConversationFromCenter(title);
        }

        return null;
    }


    /// <summary>
    /// Get objective container
    /// </summary>
    public MissionObjective GetObjectiveContainerFromCenter(string objectiveName)
    {
        // Only builds the key, e.g. "door" becomes "objective_door"; no translation is looked up
        // here, and MissionObjective receives both the name and the key.
        string title = string.Format("objective_{0}", objectiveName);

        return new MissionObjective(objectiveName, title);
    }


    /// <summary>
    /// Get mission chapter container
    /// </summary>
    public MissionChapter GetMissionChapterContainerFromCenter(string missionName)
    {
        string title = string.Format("titles_{0}", missionName);

        string titleText = Singleton<TSLocalization>.Instance.GetTranslation(title + "_title");
        string titleSubTitle = Singleton<TSLocalization>.Instance.GetTranslation(title + "_subtitle");

        // The lookup result is compared with its own key. When GetTranslation hands back the key
        // itself, the chapter counts as untitled and null is returned; an untranslated subtitle is
        // still accepted.
        if (titleText == title + "_title")
        {
            return null;
        }

        return new MissionChapter(missionName, titleText, titleSubTitle);
    }


	/// <summary>
	/// Returns actor for Id from dialog center.
	/// </summary>
	/// <returns>The dialog actor from center.</returns>
	/// <param name="id">Identifier.</param>
	public CDActor GetDialogActorFromCenter(int id)
	{
		// Returns null for unknown ids instead of throwing.
		if (dialogActors.ContainsKey(id))
		{
			return dialogActors[id];
		}
		
		return null;
	}


	/// <summary>
	/// Returns full conversation data (title, target, entries etc.) from the dialog center based on title.
	/// </summary>
	/// <returns>The conversation from center.</returns>
	/// <param name="title">Title.</param>
	public CDConversation GetConversationFromCenter(string title)
	{
		if (dialogConversation.ContainsKey(title))
		{
			return dialogConversation[title];
		}
		
		return null;
	}
	
	
	void Awake()
	{
		// Loading in Awake makes the data ready before Start methods of other scene components
		// query it.
		LoadDialogData();

        NotificationCenter.AddObserver(this, NotificationOnLanguageChanged, OnlanguageChanged);
	}


    private void OnlanguageChanged(Notification notification)
    {
        // The value under "language" must unbox to int before the cast to Language.
        Language language = (Language)(int) notification.Data["language"];

        if (localizationLanguage != language)
        {
			localizationLanguage = language;
			PlayerValues.selectedLanguage = localizationLanguage;

            // Reloads both the localized texts and the XML structure, rebuilding every lookup
            // dictionary.
            LoadDialogData();
        }
    }


	void LoadDialogData()
	{
        // Area titles are reloaded on each call; if the asset is not an SOAreaTitles, the as-cast
        // leaves the field null.
        soAreaTitles = Resources.Load("AreaTitles") as SOAreaTitles;

        List<LocalizedDialog> localizedDialogs = LoadLocalizedDialogTexts();

        LoadDialogXML(localizedDialogs);
    }


    private List<LocalizedDialog> LoadLocalizedDialogTexts()
    {
        List<LocalizedDialog> localizedDialogs = new List<LocalizedDialog>();

        TextAsset dialogLanguageFile =  (TextAsset) Resources.Load("Dialogs_Localization");

        LocalizedDialogEntry[] localizedDialogTexts = JsonUtil.FromJson<LocalizedDialogEntry[]>(dialogLanguageFile.bytes);

        LocalizedDialog localizedDialog = new LocalizedDialog();

        // Groups consecutive rows by title, so the JSON must list each conversation's rows
        // contiguously. Titles A, A, B, A yield three groups [A, A], [B], [A], and later lookups
        // by title find only the first A group.
        for (int i = 0; i < localizedDialogTexts.Length; i++)
        {
            string title = localizedDialogTexts[i].title;

            // The first row seeds the initial group's title, so it never flushes an empty group.
            if (string.IsNullOrEmpty(localizedDialog.title))
            {
                localizedDialog.title = title;
            }

            // If we are opening a new dialog conversation
            if (title != localizedDialog.title)
            {
                localizedDialogs.Add(localizedDialog);

                localizedDialog = new LocalizedDialog();

                localizedDialog.title = title;
            }

            // Save to structure if translation exists
            if (!string.IsNullOrEmpty(localizedDialogTexts[i].englishTranslation))
            {
                // Rows without an English translation are dropped, but their title still opens or
                // continues a group.
                localizedDialog.localizedDialogEntries.Add(localizedDialogTexts[i]);
            }
        }

        // Add the final one
        localizedDialogs.Add(localizedDialog);

        // With an empty array the list still holds one group, the untouched initial one.
        return localizedDialogs;
    }


    private void LoadDialogXML(List<LocalizedDialog> localizedDialogs)
    {
        // Fresh dictionaries on each call; any exception thrown below is logged, and the
        // dictionaries keep only what was added before it.
        dialogActors = new Dictionary<int, CDActor>();
        dialogConversation = new Dictionary<string, CDConversation>();

        // Dialog center
        try
        {
            XmlSerializer xmlSerializerActors = new XmlSerializer(typeof(Actors));
            XmlSerializer xmlSerializerConversations = new XmlSerializer(typeof(Conversations));

            Actors actors;
            Conversations conversations;

            TextAsset dialogXML = (TextAsset)Resources.Load("Dialogs");

            using (TextReader reader = new StringReader(dialogXML.text))
            {
                using (System.Xml.XmlReader myReader = System.Xml.XmlReader.Create(reader))
                {
    				// Deserialize actors conditionals information
    				myReader.ReadToDescendant("Actors");
    				// The reader moves to the Actors element first and then forward to
    				// Conversations, so the XML must present them in that order for both to
    				// deserialize.
    				actors = (Actors) xmlSerializerActors.Deserialize(myReader);
    
    				// Fetch conversation XML data
    				myReader.ReadToFollowing("Conversations");
    				conversations = (Conversations) xmlSerializerConversations.Deserialize(myReader);
                }
            }

            // Deserialize actors into the actor structure
			foreach (Actor actor in actors.ActorList)
			{
				int id = actor.Id;
				string name = actor.GetProperty<string>("Name", ActorProperty.PropertyType.Text);
                bool isPlayer = false;

                // IsPlayer is optional and defaults to false. A repeated actor id makes Add throw,
                // which ends loading through the catch block.
                if (actor.Properties.PropertyList.Find(x => x.Title == "IsPlayer") != null)
                {
                    isPlayer = actor.GetProperty<bool>("IsPlayer", ActorProperty.PropertyType.Boolean);
                }

				dialogActors.Add(id, new CDActor{ Id = id, Name = name, IsPlayer = isPlayer});
			}

			// Deserizalize conversations into the conversation structure
			foreach (Conversation conversation in conversations.conversationList)
			{
				string title = conversation.GetProperty<string>("Title", ConversationProperty.PropertyType.Text);
				string conversationTarget = conversation.GetProperty<string>("ConversationTarget", ConversationProperty.PropertyType.Text);
				Dictionary<int, CDDialogEntry> dialogEntries = new Dictionary<int, CDDialogEntry>();

				// Now, for each conversation deserialize the Dialog entries
				foreach (DialogEntry entry in conversation.DialogEntries.EntryList)
				{
					// Deserialize values for each dialog entry "node field"
					int entryId = entry.Id;
					// Actor and conversant ids are resolved in dialogActors when the entry is
					// built, so each must name an actor loaded above or the indexer throws and
					// loading stops.
					int actorId = entry.GetProperty<int>("Actor", DialogEntryProperty.DialogEntryPropertyType.Actor);
					int conversantId = entry.GetProperty<int>("Conversant", DialogEntryProperty.DialogEntryPropertyType.Actor);
                    bool isActorLeft = true;

                    if (entry.Properties.PropertyList.Find(x => x.Title == "IsActorLeft") != null)
                    {
                        isActorLeft = entry.GetProperty<bool>("IsActorLeft", DialogEntryProperty.DialogEntryPropertyType.Boolean);
                    }


                    // Optional entry properties fall back to defaults when absent: actor on the
                    // left, both emotions Neutral, and every target empty.
                    string actorEmotion = "Neutral";

                    if (entry.Properties.PropertyList.Find(x => x.Title == "ActorEmotion") != null)
                    {
                        actorEmotion = entry.GetProperty<string>("ActorEmotion", DialogEntryProperty.DialogEntryPropertyType.Text);
                    }


                    string conversantEmotion =  "Neutral";

                    if (entry.Properties.PropertyList.Find(x => x.Title == "ConversantEmotion") != null)
                    {
                        conversantEmotion = entry.GetProperty<string>("ConversantEmotion", DialogEntryProperty.DialogEntryPropertyType.Text);
                    }


                    string actorTarget = string.Empty;

                    if (entry.Properties.PropertyList.Find(x => x.Title == "ActorTarget") != null)
                    {
                        actorTarget = entry.GetProperty<string>("ActorTarget", DialogEntryProperty.DialogEntryPropertyType.Text);
                    }


                    string conversantTarget = string.Empty;

                    if (entry.Properties.PropertyList.Find(x => x.Title == "ConversantTarget") != null)
                    {
                        conversantTarget = entry.GetProperty<string>("ConversantTarget", DialogEntryProperty.DialogEntryPropertyType.Text);
                    }


                    string cameraLookTarget = string.Empty;

                    if (entry.Properties.PropertyList.Find(x => x.Title == "SpecificCameraLookAt") != null)
                    {
                        cameraLookTarget = entry.GetProperty<string>("SpecificCameraLookAt", DialogEntryProperty.DialogEntryPropertyType.Text);
                    }


                    int destinationTarget = 0;

					// Links
					if (entry.OutgoingLinks.DialogLinkList.Count > 0)
					{
						// Only the first outgoing link is kept; int.MinValue marks an entry with
						// no successor.
						destinationTarget = entry.OutgoingLinks.DialogLinkList[0].DestinationDialogId;
					}
					else
					{
						destinationTarget = int.MinValue;
					}

                    LocalizedDialogEntry localizeDialogEntry = null;

                    // Localized text is matched first by conversation title, then by the JSON
                    // string id parsed as int, e.g. "12" matches entry 12. A non-numeric id throws
                    // and stops loading, and no match leaves localizedDialogEntry null.
                    LocalizedDialog localizedDialog = localizedDialogs.Find(d => d.title == title);

                    if (localizedDialog != null)
                    {
                        localizeDialogEntry = localizedDialog.localizedDialogEntries.Find( e => int.Parse(e.id) == entryId);
                    }



                    // Entry ids must be unique within a conversation, since Add throws on a
                    // repeated key.
                    dialogEntries.Add(entryId, new CDDialogEntry{Id = entryId, Actor = dialogActors[actorId], Conversant = dialogActors[conversantId],
                        NextDialogEntry = destinationTarget, IsActorLeft = isActorLeft, ActorEmotion = actorEmotion, ConversantEmotion = conversantEmotion,
                        ActorTarget = actorTarget, ConversantTarget = conversantTarget, CameraLookAtTarget = cameraLookTarget, localizedDialogEntry = localizeDialogEntry});
				}

				// Only logs the duplicate. The later conversation takes the title, and the remaining
				// conversations still load.
				if (dialogConversation.ContainsKey(title))
				{
					Debug.LogError("Duplicate title for conversation: " + title);
				}

				dialogConversation[title] = new CDConversation{Title = title, ConversationTarget = conversationTarget, DialogEntries = dialogEntries};
			}
        }
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
    }


    // CUTSCECNES
    /// <summary>
    /// Get cutscene subtitles
    /// </summary>
    public static SOCutsceneSubtitles GetCutsceneSubtitles()
    {
        if (Singleton<DialogCenter>.Instance != null)
        {
            return Singleton<DialogCenter>.Instance.GetCutsceneSubtitlesFromCenter();
        }

        return null;
    }


    private SOCutsceneSubtitles GetCutsceneSubtitlesFromCenter()
    {
        // Loaded on first request and cached; a failed load leaves the field null, so the next
        // call tries again.
        if (cutsceneSubtitles == null)
        {
            cutsceneSubtitles = Resources.Load("Cutscene_Subtitles") as SOCutsceneSubtitles;
        }

        return cutsceneSubtitles;
    }
}
