namespace Dorteria.GDPR
{
	/// <summary>
	/// Who must see the GDPR popup, from the server's get_gdpr answer
	/// (gdpr_dorteria.status 0/1/2 map to OFF/NRU_ONLY/ALL).
	/// </summary>
	public enum GDPR_ACTIVATE_TYPE
	{
		/// <summary>
		/// The numbers match gdpr_dorteria.status 0/1/2, so they must stay fixed.
		/// </summary>
		OFF = 0,		// nobody
		NRU_ONLY = 1,	// new users only
		ALL = 2,		// every user
	}
}
