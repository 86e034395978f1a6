/// <summary>
/// Error codes given to the fail callbacks of the server requests
/// (ServerProxy.SendMessage and the NetworkManager calls built on it).
/// </summary>
public enum ERROR_TYPE
{
    API_ERROR_NETWORK_REQUEST = 1001,       // the request could not be sent or the connection failed
    API_ERROR_NETWORK_TIMEOUT = 1002,       // no answer within the time allowed
    API_ERROR_NETWORK_RESPONSE = 1003,      // the server answered with an error status

    /// <summary>
    /// 1xxx codes come from the request itself, 2xxx codes from checks made before or after it.
    /// </summary>
    API_ERROR_MANAGER_NO_CAUID = 2001,      // the call needs the player's server id (ca_uid) and there is none yet
    API_ERROR_MANAGER_NO_PREMIUM = 2002,    // the server refused the reward: the player has no right to it
}
