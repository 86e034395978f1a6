/*
 * Serializable level definition; its board, drop and collect data stay as raw strings and are not
 * parsed here.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LevelInfo
{
	public int gid;

	public string blockData;

	public string tileData;

	public string dropRate;

	public string blockDataAdd;

	public string collectData;

	public int gameMode;

	public int starPoint1;

	public int starPoint2;

	public int starPoint3;

	public int moves;

	public bool isDrop;

	/// <summary>
	/// Starts as an empty list rather than null.
	/// </summary>
	public List<GameRank> gameRankList = new List<GameRank>();
}
