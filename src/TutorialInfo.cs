/*
 * Serializable data-only tutorial step record; positions and coordinates are kept as strings and
 * indexes as ints, with no parsing here.
 */
using System;

[Serializable]
public class TutorialInfo
{
  public int location;
  public int gid;
  public int orderID;
  public string description;
  public string descriptionLocatoin;
  public string coodinate;
  public string movePosition;
  public string startBlockPosition;
  public int arrowIndex;
  public int characterIndex;
  public int is_action;
  public int itemIndex;
  public string boomerangCoord;
  public int tileMode;
}
