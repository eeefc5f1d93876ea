/*
 * Holds a player's profile as exchanged with the server: level scores, pack values, friend lists
 * per key and a gem count. ConvertFromString rebuilds the collections from a JSON reply. When the
 * reply has the matching keys, it also sets Globals.ServerLoginTime and the local test name as
 * side effects. ToJason sends back only the level scores and packs. New gives empty collections
 * and Clear drops them to null, so ToString and ToJason check for null before reading them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using REST;

[System.Serializable]
public class ProfileResponse
{
    //----------------------------------------------------------------
	public enum eInclude
    {
        NONE,
        FULL,
        LEVEL,
        PACKS
    }

    //----------------------------------------------------------------
    public System.DateTime           server_time = new System.DateTime();
	public Dictionary<string, int>   level_scores;
	public Dictionary<string, int>   packs;
    /// <summary>
    /// Maps each key of friends_max_levels to the list of user strings sent under it.
    /// </summary>
    public Dictionary<string, List<string>> friends_max_levels;
    public int gems;

    //----------------------------------------------------------------
    public ProfileResponse()
	{
        level_scores = null;
        packs = null;
        friends_max_levels = null;
        gems = 0;
    }

    //----------------------------------------------------------------
    public ProfileResponse(Dictionary<string, int> l_scores, Dictionary<string, int> i_packs, Dictionary<string, List<string>> i_friends, int i_gems)
	{
        level_scores = l_scores;
        packs = i_packs;
        friends_max_levels = i_friends;
        gems = i_gems;
	}

    //----------------------------------------------------------------
    public void New()
    {
        level_scores = new Dictionary<string, int>();
        packs = new Dictionary<string, int>();
        friends_max_levels = new Dictionary<string, List<string>>();
        gems = 0;
    }

    //----------------------------------------------------------------
    public void Clear()
    {
        if (level_scores != null)
        {
            level_scores.Clear();
            level_scores = null;
        }

        if (packs != null)
        {
            packs.Clear();
            packs = null;
        }
        
        if (friends_max_levels != null)
        {
            friends_max_levels.Clear();
            friends_max_levels = null;
        }

        gems = 0;
    }

    //----------------------------------------------------------------
    public void ConvertFromString(string i_details)
	{
        // The maps are replaced rather than cleared, so each call starts from empty collections.
        // gems and server_time, by contrast, keep their old values when the reply lacks their
        // keys.
        level_scores = new Dictionary<string, int>();
        packs = new Dictionary<string, int>();
        friends_max_levels = new Dictionary<string, List<string>>();

		Dictionary<string, object> dict = JsonReader.Deserialize<Dictionary<string, object>>(i_details);

        if (dict.ContainsKey("gems"))
        {
            // gems must deserialize as an int, or the cast throws.
            gems = (int)dict["gems"];
        }

        if (dict.ContainsKey("timestamp"))
        {
            server_time = Utils.UnixTime((int)dict["timestamp"]);
        }
		
		// Convert Scores
        if (dict.ContainsKey("level_scores") && !(dict["level_scores"] is string))
        {
            Dictionary<string, object> level_scores_dict = (Dictionary<string, object>)dict["level_scores"];
            foreach (KeyValuePair<string, object> pair in level_scores_dict)
            {
                // Each score must deserialize as an int; another numeric type makes the cast
                // throw.
                level_scores.Add(pair.Key, (int)pair.Value);
            }
        }
		
		// Convert Packs
        if (dict.ContainsKey("packs") && !(dict["packs"] is string))
        {
            Dictionary<string, object> packs_dict = (Dictionary<string, object>)dict["packs"];
            foreach (KeyValuePair<string, object> pair in packs_dict)
            {
                packs.Add(pair.Key, (int)pair.Value);
            }
        }

        // Convert Friends with MAX LEVELS
        if (dict.ContainsKey("friends_max_levels"))
        {
            Dictionary<string, object> friends_dict = (Dictionary<string, object>)dict["friends_max_levels"];
            foreach (KeyValuePair<string, object> pair in friends_dict)
            {
                List<string> users = new List<string>();

                IList<object> values = (IList<object>)pair.Value;
                for (int i = 0; i < values.Count; ++i)
                {
                    users.Add((string)values[i]);
                }

                friends_max_levels.Add(pair.Key, users);
            }
        }

        // CHANGE THE LISTED LOCAL LOGIN TIME -- Specifically for fixing a potential time-cheat
        if (dict.ContainsKey("time"))
        {
            // The value is read as a long and passed as a tick count to the DateTime constructor
            // with UTC kind.
            long time = (long)dict["time"];
            Globals.ServerLoginTime = new System.DateTime(time, System.DateTimeKind.Utc);
        }

        // CHANGE THE LOCAL TEST TAG
        if (dict.ContainsKey("testtag"))
        {
            SaveUtils.SetLocalTestName((string)dict["testtag"]);
        }

        Logger.Log("---- Converted To Profile ----\n" + ToString(), 1, LogTag.Server);
	}

	//----------------------------------------------------------------
    public string ToJason()
    {
        // combine records that level_scores was written, so the comma goes in only when both parts
        // are present. With both maps empty or null the result is {}. friends_max_levels and gems
        // are not included in any case.
        bool combine = false;
        string json = "{";

        // Convert Scores
        if (level_scores != null && level_scores.Count > 0)
        {
            json += Restful.JsonDictionary<string, int>("\"level_scores\"", level_scores);
            combine = true;
        }

        // Convert Packs
        if (packs != null && packs.Count > 0)
        {
            if (combine)
            {
                json += ",";
            }

            json += Restful.JsonDictionary<string, int>("\"packs\"", packs);
        }

        json += "}";
        Logger.Log("Json to pass -- " + json, 1, LogTag.Default);

        return json;
    }
    
    //----------------------------------------------------------------
    public override string ToString()
    {
        string levelString = "---- Levels Scores ----\n";
        if (level_scores != null)
        {
            foreach (KeyValuePair<string, int> pair in level_scores)
            {
                levelString += (pair.Key + ":\t" + pair.Value + "\n");
            }
        }

        string packString = "---- Pack Data ----\n";
        if (packs != null)
        {
            foreach (KeyValuePair<string, int> pair in packs)
            {
                // Pack values print as LifeFocusType names; a number with no matching member
                // prints as the number itself.
                packString += (pair.Key + ":\t" + ((LifeFocusType)pair.Value).ToString() + "\n");
            }
        }

        string friendsMaxLevels = "---- Max Levels With Friends ----\n";
        if (friends_max_levels != null)
        {
            foreach (KeyValuePair<string, List<string>> pair in friends_max_levels)
            {
                friendsMaxLevels += pair.Key + ":\t";
                for (int i = 0; i < pair.Value.Count; ++i)
                {
                    // Each user is followed by a comma, so users a and b print as a,b, with a
                    // trailing comma.
                    friendsMaxLevels += pair.Value[i] + ",";
                }
                friendsMaxLevels += "\n";
            }
        }

        return string.Format("{0}{1}{2}Gems:{3}", levelString, packString, friendsMaxLevels, gems);
    }
}
