/*
 * Serializable data-only sub-level record: two ids, six string fields, a mode number and a flag.
 */
using System;

[Serializable]
public class SubLevelInfo
{
  public int gid;
  public int oid;
  public string blockData;
  public string tileData;
  public string dropRate;
  public string blockDataAdd;
  public string collectData;
  public int gameMode;
  public bool isDrop;
}
