/*
 * Serializable hint record holding a level range, a hint order string and hid.
 */
using System;

[Serializable]
public class HintInfo
{
	public int minLevel;

	public int maxLevel;

	public string hintOrder;

	public int hid;
}
