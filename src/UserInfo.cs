/*
 * Serializable data-only player record: ids, progress and currency counts, profile strings and a
 * list of owned items.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserInfo
{
  public string ca_uid;
  public string fb_uid;
  public int gameLevel;
  public int starPoint;
  public int goldPoint;
  public int life;
  public int coin;
  public int honor_point;
  public int leagueRank;
  public string fbImgsrc;
  public string fname;
  public string name;
  public int sendAbleTime;
  public List<MyItem> myItemList;
}
