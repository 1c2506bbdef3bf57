using System;

namespace ZalriLio.ExceptionHunter.UI.VSLaunch
{
	/// <summary>
	/// Visual Studio could not be started or driven to open a source file.
	/// </summary>
	[Serializable]
	internal class LaunchException : Exception
	{
		public LaunchException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
