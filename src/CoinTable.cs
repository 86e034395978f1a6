/*
 * Serializable record holding one coin pack's id, name, amounts, price, tag and sale data.
 */
using UnityEngine;

[System.Serializable]
public class CoinInfo
{
    public int cid;
    public string name;
    public int coin;
    public int price;
    public string item_desc;
    public int tag;
    public int sale_rate;
}
