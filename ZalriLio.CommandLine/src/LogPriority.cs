/// <summary>
/// How much a log message matters, the most important first: a log shows the messages up to the
/// least important priority it is given.
/// </summary>
internal enum LogPriority {
	Error,
	Warning,
	ImportantInformational,
	Informational,
	Progress,
	Verbose,
	UnknownMethod
}
