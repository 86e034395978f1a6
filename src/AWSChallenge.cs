/// <summary>
/// Amazon challenge definitions.
/// </summary>
public class AWSChallenge
{
    /// <summary>
    /// The moments that earn a challenge reward.
    /// </summary>
    public enum MOMENT_TYPE
    {
        level30,
        /// <summary>
        /// Values count from 0 in this order, so inserting a name anywhere but at the end renumbers
        /// the names after it.
        /// </summary>
        level50,
        level150,
        treasure5,
    }
}
