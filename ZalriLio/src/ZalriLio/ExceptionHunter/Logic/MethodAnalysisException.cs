using System;
using System.Runtime.Serialization;

namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// The exception that is thrown when the engine fails to analyse a method; the engine's own exception
	/// is the inner exception.
	/// </summary>
	[Serializable]
	public class MethodAnalysisException : ExceptionHunterLogicException
	{
		internal MethodAnalysisException(string message)
			: base(message)
		{
		}

		internal MethodAnalysisException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected MethodAnalysisException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
