using System;

/// <summary>
/// Lets a handler decide what becomes of an exception met during a run: <see cref="Rethrow"/> must be
/// set, <see cref="ErrorMessage"/> is logged (null: the exception's message; empty: nothing), and
/// <see cref="OutputAsWarning"/> logs it as a warning and lets the run go on.
/// </summary>
internal class ExceptionThrownEventArgs : EventArgs {
	private readonly Exception m_exception;
	private bool m_rethrow;
	private string m_errorMessage;
	private bool m_outputAsWarning;

	public ExceptionThrownEventArgs(Exception exception) {
		m_exception = exception;
	}

	public Exception Exception {
		get {
			return m_exception;
		}
	}

	public bool Rethrow {
		get {
			return m_rethrow;
		}
		set {
			m_rethrow = value;
		}
	}

	public string ErrorMessage {
		get {
			return m_errorMessage;
		}
		set {
			m_errorMessage = value;
		}
	}

	public bool OutputAsWarning {
		get {
			return m_outputAsWarning;
		}
		set {
			m_outputAsWarning = value;
		}
	}
}
