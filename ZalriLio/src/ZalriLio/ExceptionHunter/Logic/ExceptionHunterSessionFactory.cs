using System;
using ZalriLio.Exceptions.Engine;

namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// Creates the analysis sessions the GUI works with, each over its own asynchronous engine session.
	/// </summary>
	public static class ExceptionHunterSessionFactory
	{
		public static IExceptionHunterSession CreateSession()
		{
			IAsyncEngineSession engineSession = null;
			try
			{
				engineSession = EngineFactory.CreateAsyncSession();
				return new AnalysisSession(engineSession);
			}
			catch (Exception ex)
			{
				if (engineSession != null)
				{
					engineSession.Dispose();
				}
				throw new SessionCreationException(string.Format("The analysis session could not be created: {0}", ex.Message), ex);
			}
		}
	}
}
