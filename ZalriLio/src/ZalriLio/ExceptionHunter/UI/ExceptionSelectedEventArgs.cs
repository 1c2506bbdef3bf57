using System;
using ZalriLio.ExceptionHunter.Logic;

namespace ZalriLio.ExceptionHunter.UI
{
	/// <summary>
	/// Raised when an exception is selected in the exception hierarchy.
	/// </summary>
	internal class ExceptionSelectedEventArgs : EventArgs
	{
		private readonly IUnhandledExceptionInfo m_Info;

		internal ExceptionSelectedEventArgs(IUnhandledExceptionInfo info)
		{
			m_Info = info;
		}

		public IUnhandledExceptionInfo Info
		{
			get { return m_Info; }
		}
	}
}
