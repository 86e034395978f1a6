/*
 * Holds the costume spec table and the user's owned costumes, answers lookups by costume id, and
 * keeps track of the worn costume. The worn entry is looked up once and cached. WearingInfoUpdate
 * moves the is_wear flag to a new entry, caches that entry and stores its id in PlayerPrefs, where
 * GetCurrentCostumeIID reads it back. SortCardID orders ids for display, and the remaining classes
 * are serializable result shapes.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CostuemSpec
{
    public int iid;
    public string name;
    public string card_grade;
    public int require_card;
    public int init_time;
    public int effect_type;
    public int effect_time;
    public int reward_1; //클레임 리워드 itemid1 
    public int reward_1_num; //클레임 리워드 itemid1 개수
}

[System.Serializable]
public class MyCostuemInfo
{
    public int iid; //코스튬 id
    public int item_cnt; //모은 카드 수
    public int is_wear; //0: 미착용, 1: 착용
}

[System.Serializable]
public class CostumeInfo
{
    /// <summary>
    /// The save path and the read path both use this PlayerPrefs key, which lets the stored id
    /// round-trip.
    /// </summary>
    private const string DEF_CurrentWearingCostumeIID = "CurrentWearingCostumeIID";

    public List<CostuemSpec> specCostume; //loadingdata에서 받아오기
    public List<MyCostuemInfo> myCostumeList; //getInfo로 받아오기
    public int chargeRemainTime; //getInfo로 받아옴

    MyCostuemInfo currentWeraringCostune = null;

    public MyCostuemInfo GetWearingCostumeInfo()
    {
        // The cache only sticks when the search finds something, so while no entry has is_wear 1
        // the list is searched again on every call.
        if (currentWeraringCostune != null)
            return currentWeraringCostune;

        if (myCostumeList == null)
            return null; //notRecieveInfoYet

        var wearingIId = myCostumeList.Find(x => x.is_wear == 1);

        currentWeraringCostune = wearingIId;
        return currentWeraringCostune;
    }

    public int GetCurrentCostumeIID()
    {
        // Returns the id last saved by WearingInfoUpdate, or the default 30 if nothing has been
        // saved yet.
        return PlayerPrefs.GetInt(DEF_CurrentWearingCostumeIID, 30);
    }

    private void SaveCurrentCostumeInfoToLocalData()
    {
        if (currentWeraringCostune == null)
            Debug.LogError("현재 입고있는 코스튬 정보가 없음.");

        PlayerPrefs.SetInt(DEF_CurrentWearingCostumeIID, currentWeraringCostune.iid);
    }


    public string GetGradeString(int id)
    {
        if (specCostume == null)
            return "B"; //notRecieveInfoYet

        // A missing spec table, or an id absent from it, yields grade "B"; the two reward getters
        // below return 0 in the same cases.
        if (specCostume.Find(x => (x.iid == id)) == null)
            return "B";
        else
            return specCostume.Find(x => (x.iid == id)).card_grade;
    }

    public int GetItemInfo(int id)
    {
        if (specCostume == null)
            return 0; //notRecieveInfoYet

        if (specCostume.Find(x => (x.iid == id)) == null)
            return 0;
        else
            return specCostume.Find(x => (x.iid == id)).reward_1;
    }

    public int GetItemCountInfo(int id)
    {
        if (specCostume == null)
            return 0; //notRecieveInfoYet

        if (specCostume.Find(x => (x.iid == id)) == null)
            return 0;
        else
            return specCostume.Find(x => (x.iid == id)).reward_1_num;
    }

    //착용중인 코스튬이 변경될 경우 서버통신 결과와 함께 호출하여 데이터모델 싱크
    //로컬정보는 갱신완료
    public bool WearingInfoUpdate(int iid)
    {
        if (myCostumeList == null)
            return false; //notRecieveInfoYet

        // The new costume must already be in the owned list; otherwise nothing changes and false
        // is returned.
        var wearingInfo = myCostumeList.Find(x => (x.iid == iid));

        if (wearingInfo != null)
        {
            wearingInfo.is_wear = 1;

            if (currentWeraringCostune != null)
                currentWeraringCostune.is_wear = 0;

            // The new entry becomes the cache before the save, because the save reads its iid from
            // the cache.
            currentWeraringCostune = wearingInfo;
            SaveCurrentCostumeInfoToLocalData();
            return true;
        }
        else //현재 유저가 착용할 수없는 코스튬 
        {
            Debug.LogErrorFormat("costume wearing failed - iid : {0}", iid);
            return false;
        }
    }

    //클레임 결과와 함께 호출하여 데이터모델 싱크
    public void ClaimTimerUpdate(int nClaimTimeRemain)
    {
        // Only the stored remaining time changes; nothing else is recalculated here.
        chargeRemainTime = nClaimTimeRemain;
    }

    //리스트 정렬
    public List<int> SortCardID()
    {
        // Ids come out in four groups, each in list order: worn; unworn with item_cnt at least
        // require_card; unworn below require_card; then spec ids the user does not own. For
        // example, owned A worn, B at 5/5, C at 2/5 and unowned spec D give the order A, B, C, D.
        List<int> arrListTemp = new List<int>();

        for (int i = 0; i < myCostumeList.Count; i++)
        {
            if (myCostumeList[i].is_wear == 1)
            {
                arrListTemp.Add(myCostumeList[i].iid);
            }
        }
        for (int i = 0; i < myCostumeList.Count; i++)
        {
            // Entries whose is_wear is neither 0 nor 1 fall into no group and are left out of the
            // result.
            if (myCostumeList[i].is_wear == 0 && myCostumeList[i].item_cnt >= specCostume.Find(x => x.iid == myCostumeList[i].iid).require_card)
            {
                arrListTemp.Add(myCostumeList[i].iid);
            }
        }
        for (int i = 0; i < myCostumeList.Count; i++)
        {
            if (myCostumeList[i].is_wear == 0 && myCostumeList[i].item_cnt < specCostume.Find(x => x.iid == myCostumeList[i].iid).require_card)
            {
                arrListTemp.Add(myCostumeList[i].iid);
            }
        }
        for (int i = 0; i < specCostume.Count; i++)
        {
            if (myCostumeList.Find(x => x.iid == specCostume[i].iid) == null)
            {
                arrListTemp.Add(specCostume[i].iid);
            }
        }


        return arrListTemp;
    }
}

[System.Serializable]
internal class WearCostumeResult
{
    public bool success;
    public string message;
}

[System.Serializable]
public class CostumeReward
{
    public int iid;
    public int reward_1;
    public int reward_1_num;
}

[System.Serializable]
internal class ClaimCostumeResult
{
    public bool success;
    public int chargeRemainTime;
    public List<ClaimCostumeHistory> history_claim;
    public CostumeReward reward;
}

[System.Serializable]
public class ClaimCostumeHistory
{
    /// <summary>
    /// Unlike the integer ids elsewhere, the claim history carries id and count as strings.
    /// </summary>
    public string iid; //코스튬 id
    public string claim_count;
}

[System.Serializable]
public class ClaimHardwareShare
{
    public bool success; 
    public int status_code;
}
