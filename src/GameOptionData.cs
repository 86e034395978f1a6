/*
 * Serializable pair of an option identifier and its value, both kept as strings.
 */
using System;

[Serializable]
public class GameOptionData
{
	public string optionID;

	public string optionValue;
}
