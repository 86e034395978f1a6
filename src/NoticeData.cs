/// <summary>
/// Values of the notices the server sends (NoticeInfo_Json).
/// </summary>
public class NoticeData
{
    // NoticeInfo_Json.is_force: a forced notice is shown before anything else.
    public enum NOTICE_FORCE
    {
        /// <summary>
        /// The server sets is_force to 1 to mark a forced notice.
        /// </summary>
        FORCE = 1,
    }
}
