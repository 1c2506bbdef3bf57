/*
 * Pairs an analysed method with the exceptions found for it, and takes the method's ToString text
 * once, when the result is made, as its source name.
 */
using ZalriLio.Exceptions.Engine;

/// <summary>
/// The exceptions found for one analysed method.
/// </summary>
internal sealed class AnalysisResult {
	private readonly IClassMethod m_method;
	private readonly IThrownExceptions m_path;
	private readonly string m_sourceName;

	public AnalysisResult(IClassMethod method, IThrownExceptions path, IEngineSession session) {
		m_method = method;
		m_path = path;
		m_sourceName = method.ToString();
	}

	public IClassMethod Method {
		get {
			return m_method;
		}
	}

	public IThrownExceptions Path {
		get {
			return m_path;
		}
	}

	public string SourceName {
		get {
			return m_sourceName;
		}
	}
}
