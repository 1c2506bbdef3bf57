/*
 * Carries one log message and its priority from the controller's Log event to the console writer
 * in Program and to LogFileView.LogMessage.
 */
using System;

internal class LogEventArgs : EventArgs {
	private readonly LogPriority m_priority;
	private readonly string m_message;

	public LogEventArgs(LogPriority priority, string message) {
		m_priority = priority;
		m_message = message;
	}

	public LogPriority Priority {
		get {
			return m_priority;
		}
	}

	public string Message {
		get {
			return m_message;
		}
	}
}
