using UniRx;

/// <summary>
/// Helpers for the JSON commands sent to the game server and for its answers.
/// A command is {"cmd": name, "id": n, "params": {...}}; an answer is a list with one object per command
/// ({"id": n, "success": true|false, "result": ...}).
/// </summary>
public static class JSONObjectExtend
{
    /// <summary>Sets the command name and its id (the index of its answer in the answer list).</summary>
    public static void SetCMD(this JSONObject json, string cmd, int id)
    {
        // The id is what lets the caller match each entry of the answer list to the command that
        // produced it.
        json.AddField("cmd", cmd);
        json.AddField("id", id);
    }

    /// <summary>Adds the player's server id ("none" before the first login).</summary>
    public static void SetCAUID(this JSONObject json)
    {
        json.AddField("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
    }

    /// <summary>Adds the id of the Amazon challenge the player takes part in (get_ev_amazon_info answers it).</summary>
    public static void SetAWSChallengeGroupID(this JSONObject json)
    {
        json.AddField("group_id", GameGlobalData.awsChallengeInfo.id);
    }

    /// <summary>
    /// True when the answer says "success": true. For an answer list, the answer to the first command counts.
    /// </summary>
    public static bool HasSuccess(this JSONObject json)
    {
        if (json == null)
        {
            return false;
        }

        JSONObject answer = json;
        // An answer list counts as successful when its first answer does. Answers to later
        // commands are not checked here.
        if (json.type == JSONObject.Type.ARRAY)
        {
            if (json.list == null || json.list.Count == 0)
            {
                return false;
            }
            answer = json.list[0];
        }

        if (answer == null || answer.type != JSONObject.Type.OBJECT)
        {
            return false;
        }

        return IsTrue(answer.GetField("success"));
    }

    /// <summary>
    /// The server's flag may arrive as a bool, a non-zero number, or the string "true" or "1". A
    /// missing field or any other string is false.
    /// </summary>
    private static bool IsTrue(JSONObject value)
    {
        if (value == null)
        {
            return false;
        }
        if (value.type == JSONObject.Type.NUMBER)
        {
            return value.i != 0;
        }
        if (value.type == JSONObject.Type.STRING)
        {
            return value.str == "true" || value.str == "1";
        }
        // Every other type, bool included, is read through the bool field.
        return value.b;
    }

    /// <summary>The answers that say "success": true.</summary>
    public static IObservable<JSONObject> WhereSuccess(this IObservable<JSONObject> source)
    {
        return source.Where(json => json.HasSuccess());
    }

    /// <summary>The answers that do not say "success": true (errors and time-outs included).</summary>
    public static IObservable<JSONObject> WhereFailed(this IObservable<JSONObject> source)
    {
        // HasSuccess is false for a null answer, so null items pass this filter as failures.
        return source.Where(json => !json.HasSuccess());
    }
}
