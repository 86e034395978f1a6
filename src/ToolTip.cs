/*
 * Serializable data-only record pairing a tool id with a type and level fields.
 */
using System;

[Serializable]
public class ToolTip
{
  public int toolId;
  public int type;
  public string tartgetLevel;
  public int moreLevel;
  public int lessLevel;
}
