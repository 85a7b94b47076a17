/*
 * A ScriptableObject asset of casual conversations, each tagged with a ConversationGroup and a
 * category string and holding dialogue titles. The asset is loaded from Resources on the first use
 * of Instance. Lookups filter by the categories in PlayerValues.AllowedConversationCategories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class SOCasualConversations : ScriptableObject
{
    public enum ConversationGroup
    {
        Any,
        Villager,
        Soldier,
        Farmer,
        Rintsje,
        Peter,
        Geart,
        Trader,
        Wyerd,
        Pier,
        FarmerWifeM3,
        MillerM3,
        FarmNeighbor,
        KimswerdFarmer,
        NeighbourVigil,
        KimswerdVigil,
        FarmM3Vigil,
        Arum1Vigil,
        Arum2Vigil,
        Arum3Vigil,
		Arum1Farmer,
		Arum2Farmer,
		Arum3Farmer,
        Gerloff,
        Wobbel,
        FarmerRichM5,
        ShopkeeperUP,
		ShopkeeperSP,
    }

    [Serializable]
    public class CasualConversation
    {
        public string inspectorName;
        public ConversationGroup group;
        public string category;
        public List<string> titles = new List<string>();
    }

    public List<CasualConversation> conversations = new List<CasualConversation>();

    private static SOCasualConversations instance;

    public static SOCasualConversations Instance
    {
        get
        {
            if (instance == null)
            {
                // Loaded once and cached; if the asset is missing, instance stays null and the
                // load is retried on the next access.
                instance = Resources.Load("CasualConversations") as SOCasualConversations;
            }
            return instance;
        }
    }

    public CasualConversation GetCasualConversationOfCategory(ConversationGroup group, string category)
    {
        // A disallowed category only triggers a warning, and the match is still returned.
        if (PlayerValues.AllowedConversationCategories == null ||
            !PlayerValues.AllowedConversationCategories.Contains(category))
        {
            Debug.LogWarning(string.Format("SOCasualConversations: returning conversations that aren't allowed! Category: {0}", category));
        }

        // Returns the first conversation that matches both group and category, or null.
        return conversations.FirstOrDefault(c => c.group == group && c.category == category);
    }

    public List<string> GetAllowedConversations(ConversationGroup group)
    {
        List<string> titles = new List<string>();

        // When no categories are allowed yet, no titles are returned.
        if (PlayerValues.AllowedConversationCategories == null)
            return titles;

        foreach(CasualConversation c in conversations)
        {
            // Entries in group Any are offered to every group. For example, asking for Farmer with
            // allowed category intro over (Farmer, intro, [a, b]), (Any, intro, [c]) and (Farmer,
            // late, [d]) gives [a, b, c], without removing duplicates.
            if (c.group == group || c.group == ConversationGroup.Any)
            {
                if (PlayerValues.AllowedConversationCategories.Contains(c.category))
                {
                    titles.AddRange(c.titles);
                }
            }
        }

        return titles;
    }
}
