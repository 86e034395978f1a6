/*
 * Serializable shop item with an unlock level, three bundle offers each holding a count, price and
 * sale rate, and an unlocked flag.
 */
using System;

[Serializable]
public class Item
{
	public int iid;

	public int item_type;

	public string name;

	public string item_desc;

	public int unlock_level;

	public int bundle_1_cnt;

	public int bundle_1_price;

	public int bundle_1_saleRate;

	public int bundle_2_cnt;

	public int bundle_2_price;

	public int bundle_2_saleRate;

	public int bundle_3_cnt;

	public int bundle_3_price;

	public int bundle_3_saleRate;

	public bool isUnlocked;
}
