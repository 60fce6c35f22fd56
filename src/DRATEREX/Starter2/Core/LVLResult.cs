namespace DRATEREX.Starter2.Core
{
	/// <summary>
	/// License Verification result.
	/// </summary>
	public enum LVLResult
	{
		/// <summary>
		/// License is valid.
		/// </summary>
		LICENSED = 0,
		/// <summary>
		/// License is invalid.
		/// </summary>
		NOT_LICENSED = 1,
		/// <summary>
		/// License is valid and was received from cache.
		/// </summary>
		LICENSED_OLD_KEY = 2,
		/// <summary>
		/// Server error: invalid package name.
		/// </summary>
		ERROR_INVALID_PACKAGE_NAME = 258,
		/// <summary>
		/// Server error: non-matching UID.
		/// </summary>
		ERROR_NON_MATCHING_UID = 259,
		/// <summary>
		/// Error contacting licensing server.
		/// </summary>
		ERROR_CONTACTING_SERVER = 257,
		/// <summary>
		/// Error installed not by vending (e.g., download from browser or medium like sdcard)
		/// </summary>
		ERROR_NOT_MARKET_MANAGED = 3,
		/// <summary>
		/// No result
		/// </summary>
		NO_RESULT = 999,
		/// <summary>
		/// Server failure.
		/// </summary>
		ERROR_SERVER_FAILURE = 4,
		/// <summary>
		/// Error on the Java side.
		/// </summary>
		ERROR_JAVA = 1000
	}
}
