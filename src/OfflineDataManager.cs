/*
 * Keeps queued offline records in PlayerPrefs under "offlineData", where "none" means nothing is
 * stored. Awake reloads the saved params into a NET_game_offline_sync. AddOfflineData creates that
 * object if needed, appends the record and rewrites the whole request string on every add.
 */
using UnityEngine;


public class OfflineDataManager : Singleton<OfflineDataManager>
{
    NET_game_offline_sync offlineDataObject = null;    

    /// <summary>
    /// True as soon as an object exists, even when all its arrays are empty; IsOfflineDataExist
    /// also checks the content.
    /// </summary>
    public bool HaveOfflineDataToSync()
    {
        if (offlineDataObject == null)
            return false;

        return true;
    }

    void Awake()
    {
        LoadAllLocalData();
    }

    /// <summary>
    /// Needs an existing object; call it only after HaveOfflineDataToSync returns true.
    /// </summary>
    public string GetOfflineDataToString()
    {
        return offlineDataObject.GetDataToString();
    }

    public bool IsOfflineDataExist()
    {
        if (offlineDataObject != null && !offlineDataObject.IsEmpty())
            return true;

        return false;
    }

    private void LoadAllLocalData()
    {
        string param = PlayerPrefs.GetString("offlineData", "none");

        if (param == "none")
            return;


        var dataJson = new JSONObject(param);

        if (dataJson == null || dataJson.IsNull)
        {
            Debug.LogError("offlinedata is null or empty");
            return;
        }

        // Only params is kept; cmd, id and ca_uid are rebuilt each time the data is saved.
        var paramsData = dataJson.GetField("params");

        InitOfflineJsonClass(paramsData);
    }

    private void InitOfflineJsonClass(JSONObject param)
    {
        if (offlineDataObject == null)
        {
            offlineDataObject = new NET_game_offline_sync(param);
        }
        else
        {
            Debug.LogError("this.offlineDataObject is not null");
        }
    }

    public void AddOfflineData(EnumOfflineDataType type, JSONObject data)
    {
        if (offlineDataObject == null)
        {
            InitOfflineJsonClass(new JSONObject(JSONObject.Type.ARRAY));
        }

        offlineDataObject.AddOfflineData(type, data);

        SaveOfflineDataToLocalStorage(offlineDataObject.GetDataToString());
    }

    public void SaveOfflineDataToLocalStorage(string dataToUpdate)
    {
        PlayerPrefs.SetString("offlineData", dataToUpdate);
    }

    /// <summary>
    /// Needs an existing object. That object stays in memory with empty arrays while storage is
    /// marked "none". After a restart, no object exists until the next AddOfflineData.
    /// </summary>
    public void ClearOfflineData()
    {
        offlineDataObject.ClearData();
        PlayerPrefs.SetString("offlineData", "none");         // 로컬 저장소 
    }
}
