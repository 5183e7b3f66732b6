namespace NormeRex.Desktop.Logging
{
	/// <summary>
	/// Static access to the log for code that runs where no container is at hand, such as the
	/// single instance check at start-up. It writes through the same log4net logger as Log.
	/// </summary>
	public static class Logger
	{
		private static readonly Log Log = new Log();

		/// <summary>
		/// The entry starts with the id of the process it is about, e.g. "[1234] ...".
		/// </summary>
		public static void Debug(string message, int processId)
		{
			Log.Debug($"[{processId}] {message}");
		}

		/// <summary>
		/// The sources named before the message of an entry.
		/// </summary>
		public static class Categories
		{
			public const string Application = "Application";
		}
	}
}
