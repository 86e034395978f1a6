/*
 * Serializable rank entry whose equality follows ca_uid and whose sort order follows the rank
 * field.
 */
using System;

[Serializable]
public class GameRank : IEquatable<GameRank>, IComparable<GameRank>
{
	public int rank;

	public string ca_uid;

	public string fb_uid;

	public string best_score;

	public int star_point;

	public int nBestScore;

	/// <summary>
	/// Compares ca_uid alone with ordinal string equality; a null argument is never equal.
	/// </summary>
	public bool Equals(GameRank rank)
	{
		if (rank == null)
		{
			return false;
		}
		GameRank x = rank as GameRank;
		if (x == null)
		{
			return false;
		}
		return string.Equals(ca_uid, x.ca_uid);
	}

	/// <summary>
	/// Sorts ascending by rank, and any instance sorts after null.
	/// </summary>
	public int CompareTo(GameRank rank)
	{
		if (rank == null)
		{
			return 1;
		}
		return this.rank.CompareTo(rank.rank);
	}
}
