/*
 * Serializable record pairing iid with a life count and a price.
 */
using System;

[Serializable]
public class Life
{
	public int iid;

	public int life_cnt;

	public int price;
}
