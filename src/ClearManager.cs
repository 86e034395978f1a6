/// <summary>
/// Singleton defining a clear-result enum whose CheckClear returns None on every call.
/// </summary>
public class ClearManager : Singleton<ClearManager>
{
  public enum ClearType
  {
    None,
    Clear,
    Fail_MoreMoves,
  }

  protected ClearManager()
  {
  }

  public ClearType CheckClear()
  {
    ClearType type = ClearType.None;
    return type;
  }
}
