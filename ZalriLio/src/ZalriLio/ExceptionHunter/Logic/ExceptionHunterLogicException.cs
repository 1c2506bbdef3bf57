using System;
using System.Runtime.Serialization;

namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// The base of the exceptions the logic layer raises, so that a caller can catch all of them at once.
	/// </summary>
	[Serializable]
	public class ExceptionHunterLogicException : Exception
	{
		internal ExceptionHunterLogicException()
		{
		}

		internal ExceptionHunterLogicException(string message)
			: base(message)
		{
		}

		internal ExceptionHunterLogicException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected ExceptionHunterLogicException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
