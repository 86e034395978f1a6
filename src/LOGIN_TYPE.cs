/// <summary>
/// LOGIN_BUTTON_CLICKED of the Facebook login invitation app event (FacebookManager.SendAppEventFBLOGIN).
/// </summary>
public enum LOGIN_TYPE
{
    /// <summary>
    /// The numbers are the values the event reports, so existing members must keep them.
    /// </summary>
    LOGIN_TYPE_OPEN_POPUP = 0,                  // the invitation was shown
    LOGIN_TYPE_FB_LOGIN_CONTINUE_BUTTON = 1,    // the player pressed its Facebook login button
}
