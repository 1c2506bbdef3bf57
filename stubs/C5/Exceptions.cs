// Stand-in for the C5 collections library: the exception C5 throws for a duplicate key.
using System;

namespace C5
{
	[Serializable]
	public class DuplicateNotAllowedException : ArgumentException
	{
		public DuplicateNotAllowedException(string message)
			: base(message)
		{
		}
	}
}
