/// <summary>
/// What the PARAMETER of an initial launch funnel app event holds (FacebookManager.SendAppEventInitialLaunchFunnel).
/// </summary>
public enum InitialLaunchFunnelParameter
{
    /// <summary>
    /// Null is the first member, so a default enum value reads as N/A.
    /// </summary>
    Null,           // "N/A"
    Guest,          // logged in as guest
    Facebook,       // logged in with Facebook
    Level,          // the level number
    StepValue,      // the step before this one
}
