namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// Codes handed to SetLastError: zero reports progress, anything else an error.
	/// </summary>
	public static class Error
	{
		public const int None = 0;
		public const int SeverityInfo = 0;
		public const int SeverityError = -1;
	}

	public enum ServicesError
	{
		NoError = Error.None,
	}
}
