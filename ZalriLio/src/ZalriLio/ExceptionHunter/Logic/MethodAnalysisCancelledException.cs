using System;
using System.Runtime.Serialization;

namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// The exception that is thrown when the analysis of a method was cancelled before it finished.
	/// </summary>
	[Serializable]
	public class MethodAnalysisCancelledException : MethodAnalysisException
	{
		internal MethodAnalysisCancelledException(string message)
			: base(message)
		{
		}

		protected MethodAnalysisCancelledException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
