/*
 * A ScriptableObject that lists conversation actors and, for each actor, named emotions with an
 * icon, audio and animation index. Emotion and display-name lookups find the actor by exact name,
 * or failing that by the object name SOGameSettings maps the actor name to. Emotions are then
 * resolved through a chain of fallbacks, and errors are logged when nothing fits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SOConversation : ScriptableObject
{
    [Serializable]
    public class ActorData
    {
        [Serializable]
        public class EmotionData
        {
            public bool defaultEmotion;
            public string name = string.Empty;
            public string icon = string.Empty;
            public string audio = string.Empty;
            public int animationIndex = -1;

            /// <summary>
            /// Used when logging a fallback emotion, giving for example "Happy (Default: False)".
            /// </summary>
            public override string ToString()
            {
                return name + " (Default: " + defaultEmotion + ")";
            }
        }

        public string name = string.Empty;
        public string alternateVisibleName = string.Empty;
        public List<EmotionData> emotions = new List<EmotionData>();

        /// <summary>
        /// Matches case-insensitively by lowercasing both names, so emotionName must not be null.
        /// Falls back to the emotion flagged as default, then to one named neutral in any letter
        /// case, and returns null only when neither exists.
        /// </summary>
        public EmotionData GetEmotion(string emotionName)
        {
            emotionName = emotionName.ToLower();
            foreach (EmotionData x in emotions)
            {
                string emo = x.name.ToLower();
                if (emotionName == emo)
                {
                    return x;
                }
            }

            EmotionData defaultEmo = emotions.Find(x => x.defaultEmotion == true);
            if (defaultEmo != null)
            {
                return defaultEmo;
            }

            //Fallback to neutral if no default emo was set correctly. Several conversations had this problem
            defaultEmo = emotions.Find(x => x.name.ToLower() == "neutral");
            if (defaultEmo != null)
            {
                return defaultEmo;
            }

            Debug.LogError("Conversation: No default animation set for " + name);
            return null;
        }
    }

    public List<ActorData> actors = new List<ActorData>();

    public ActorData GetActor(string actorName)
    {
        // An exact, case-sensitive name match; the first actor wins if names repeat, and the
        // result is null when none matches.
        return actors.Find(x => x.name == actorName);
    }

    /// <summary>
    /// Returns null only when the actor is not found or has no emotions; in every other case some
    /// emotion is returned, with an error logged for the last fallback.
    /// </summary>
    public ActorData.EmotionData GetActorEmotion(string actorName, string emotionName)
    {
        ActorData actor = GetActor(actorName);

		// Sometimes objectName are used instead of actorName so we'll check with valid character name
		if (actor == null)
		{
			string objName = SOGameSettings.Instance.GetObjectNameFromActorName(actorName);
			actor = GetActor(objName);
		}

        if (actor != null)
        {
            ActorData.EmotionData emotionData = actor.GetEmotion(emotionName);
            if (emotionData != null)
            {
                return emotionData;
            }

            // Reached only when GetEmotion found no match, default or neutral. For example, with
            // emotions [Happy, Sad] and none marked default, asking for angry returns Happy.
            if(actor.emotions.Count > 0)
            {
                Debug.LogError("Conversation: No emotion available for " + actorName + " with emotion " + emotionName + "; Selecting the first emotion available: " + actor.emotions[0]);
                return actor.emotions[0];
            }
            else
            {
                Debug.LogError("Conversation: No emotion available for " + actorName + " with emotion " + emotionName);
            }
        }
        else
        {
            Debug.LogError("Conversation: No actor found for " + actorName);
        }
        return null;
    }

    /// <summary>
    /// Returns the actor's alternate display name. Names that start with alternate_actorname_ are
    /// localization keys: the translation is returned, or null if the translation comes back as the
    /// unchanged key. Any other value, including an empty one, is returned as is.
    /// </summary>
    public string GetAlternateActorName(string actorName)
    {
        ActorData actor = GetActor(actorName);

        // Sometimes objectName are used instead of actorName so we'll check with valid character name
        if (actor == null)
        {
            string objName = SOGameSettings.Instance.GetObjectNameFromActorName(actorName);
            actor = GetActor(objName);
        }

        if (actor != null)
        {
            string alt = actor.alternateVisibleName;

            if (alt.StartsWith("alternate_actorname_"))
            {
                string translated = Singleton<TSLocalization>.Instance.GetTranslation(alt);
                if (alt != translated)
                {
                    return translated;
                }
                return null;
            }
            return alt;
        }
        else
        {
            Debug.LogError("Conversation: No actor found for " + actorName);
        }
        return null;
    }
}
