/*
 * Carries a leaderboard range and the boards returned for it. Start and End become either a query
 * string (ToREST) or a JSON body (ToJson), and an End of -1 means no upper bound, so it is left
 * out. ConvertFromString then parses the server reply into LeaderBoards, with one list of Leader
 * entries per board name.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

[System.Serializable]
public class LeaderBoardRequest
{
    //----------------------------------------------------------------
    public Dictionary<string, List<Leaderboard.Leader>>   LeaderBoards;

    public   int    Start;
    public   int    End;

    //----------------------------------------------------------------
    public LeaderBoardRequest(int i_start, int i_end)
    {
        Start = i_start;
        End = i_end;
    }

    //----------------------------------------------------------------
    public string ToREST()
    {
        string req = "?";
        req += "start=" + Start.ToString();

        // Example: Start 0 and End 10 give ?start=0&end=10, while End -1 gives ?start=0.
        if (End != -1)
        {
            req += "&end=" + End.ToString();
        }

        return req;
    }

    //----------------------------------------------------------------
    public string ToJson()
    {
        string json = "{";
        json += "\"start\":" + Start.ToString();

        // Same -1 rule as ToREST: Start 5 and End 20 give {"start":5,"end":20}.
        if (End != -1)
        {
            json += ",\"end\":" + End.ToString();
        }

        json += "}";

        Logger.Log("Json to pass -- " + json, 1, LogTag.Default);

        return json;
    }

    //----------------------------------------------------------------
    public void ConvertFromString(string i_details)
    {
        // Rebuilt on every call, so earlier results are dropped. The reply must be an object whose
        // values are arrays of objects with an int score and a string fbid; any other shape makes
        // the casts throw.
        LeaderBoards = new Dictionary<string, List<Leaderboard.Leader>>();
		Dictionary<string, object> dict = JsonReader.Deserialize<Dictionary<string, object>>(i_details);

        foreach (KeyValuePair<string, object> pair in dict)
        {
            List<Leaderboard.Leader> list = new List<Leaderboard.Leader>();
            foreach (Dictionary<string, object> ld in ((object[])pair.Value))
            {
                int score = (int)(ld["score"]);
                string name = (string)(ld["fbid"]);
                list.Add(new Leaderboard.Leader(score, name));
            }

            LeaderBoards.Add(pair.Key, list);
        }

        Logger.Log("Converted from string.  Count: " + LeaderBoards.Count, 1, LogTag.Server);
    }

}
