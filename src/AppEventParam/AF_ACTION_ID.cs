namespace AppEventParam
{
    /// <summary>
    /// App events sent with an id: the name of each value is the event name.
    /// </summary>
    public enum AF_ACTION_ID
    {
        /// <summary>
        /// The value's name is the event name sent, so renaming a value renames the event.
        /// </summary>
        FIRST_LOADING_M,            // the first loading of the game ended (PerformanceChecker)
        LOADING_M,                  // a loading ended (PerformanceChecker)
        INITIAL_LAUNCH_FUNNEL_M_1,  // a step of the first play (InitialLaunchFunnelManager)
    }
}
