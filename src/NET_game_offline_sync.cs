/*
 * Builds the game_offline_sync request. Its params hold one JSON array of queued records for each
 * EnumOfflineDataType name from game_start up to max. GetDataToString wraps the params with the
 * command name, the ca_uid from LocalDataManager and an id of 0, and returns the result as a
 * string.
 */
using System.Collections.Generic;

public class NET_game_offline_sync
{
    public const string cmd = "game_offline_sync";

    public int id;
    public string ca_uid = string.Empty;
    public NET_game_offline_sync_Params @params;

    public NET_game_offline_sync(JSONObject param)
    {
        @params = new NET_game_offline_sync_Params(param);
    }

    public void AddOfflineData(EnumOfflineDataType type, JSONObject data)
    {
        @params.AddOfflineData(type, data);
    }
   

    public string GetDataToString()
    {
        JSONObject json = new JSONObject();
        json.AddField("cmd", cmd);
        json.AddField("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
        json.AddField("id", 0);
        json.AddField("params", @params.GetData());

        return json.ToString();
    }

    public void ClearData()
    {
        @params.ClearData();
    }

    public bool IsEmpty()
    {
        if (this.@params.IsEmpty())
            return true;

        return false;
    }
}

public class NET_game_offline_sync_Params
{
    private Dictionary<string, JSONObject> dicOfflineDataParams;

    /// <summary>
    /// Every type gets a key, and a missing one gets an empty array, so AddOfflineData can index
    /// any type below max without a missing-key exception.
    /// </summary>
    public NET_game_offline_sync_Params(JSONObject data)
    {
        dicOfflineDataParams = new Dictionary<string, JSONObject>((int)EnumOfflineDataType.max);

        for(EnumOfflineDataType i = EnumOfflineDataType.game_start; i < EnumOfflineDataType.max; i++)
        {
            JSONObject jsonOfType = data.GetField(i.ToString());

            if (jsonOfType == null)
                jsonOfType = new JSONObject(JSONObject.Type.ARRAY);

            dicOfflineDataParams.Add(i.ToString(), jsonOfType);
        }

    }

    /// <summary>
    /// Appends to the array for that type's name; types are never removed, only cleared.
    /// </summary>
    public void AddOfflineData(EnumOfflineDataType type, JSONObject data)
    {
        dicOfflineDataParams[type.ToString()].Add(data);
    }


    public JSONObject GetData()
    {
        JSONObject json = new JSONObject();
        foreach(var jsonData in dicOfflineDataParams)
        {
            json.AddField(jsonData.Key, jsonData.Value);
        }

        return json;
    }

    /// <summary>
    /// Empties the arrays but keeps the keys, so later additions still find their type.
    /// </summary>
    public void ClearData()
    {
        foreach(JSONObject obj in dicOfflineDataParams.Values)
        {
            obj.Clear();
        }
    }

    /// <summary>
    /// Reports empty only when every stored value's IsNull is true.
    /// </summary>
    public bool IsEmpty()
    {
        foreach(var obj in dicOfflineDataParams.Values)
        {
            if (obj.IsNull == false)
                return false;
        }

        return true;
    }

}
