/*
 * A Singleton-derived manager class declaring two public methods and one private method.
 */
using JsonFx.Json;
using UnityEngine;

public class UserDataManager : Singleton<UserDataManager>
{
    private void SetDummyData()
    {
        
    }

    public void SetInitialData(string jsonString)
    {
     
    }

    public void GetInitialData()
    {
       
    }

}
