namespace Dorteria.GDPR
{
	/// <summary>
	/// The player's answer to the privacy policy, sent to the server as "status" of set_gdpr.
	/// </summary>
	public enum GDPR_STATUS
	{
		/// <summary>
		/// These numbers are sent as the set_gdpr status, so they must stay fixed.
		/// </summary>
		NOT_ACCPETED = 0,
		ACCEPTED = 1,
	}
}
