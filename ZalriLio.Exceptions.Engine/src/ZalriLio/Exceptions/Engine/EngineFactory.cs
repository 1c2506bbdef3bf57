namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// Creates the engine's sessions.
	/// </summary>
	public static class EngineFactory
	{
		/// <summary>
		/// A synchronous session: each call runs on the caller's thread.
		/// </summary>
		public static IEngineSession CreateSession()
		{
			return new EngineSession();
		}

		/// <summary>
		/// A session that runs every call as a task, one after another, on its own worker thread.
		/// </summary>
		public static IAsyncEngineSession CreateAsyncSession()
		{
			return new AsyncEngineSession();
		}
	}
}
