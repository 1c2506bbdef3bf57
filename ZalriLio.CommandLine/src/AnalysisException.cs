/*
 * Ends a run of the command line with the exit code the program returns.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using ZalriLio.CommandLine.Common;

[Serializable]
internal class AnalysisException : CommandLineException {
    /// <summary>
    /// The exit code of a failure that has no code of its own.
    /// </summary>
    public const int FailureExitCode = 1;

    private readonly int exitCode;

    public AnalysisException(int exitCode) : base(string.Format(CultureInfo.InvariantCulture, "Exit code {0}", exitCode)) {
        this.exitCode = exitCode;
    }
    public AnalysisException(string format, string detail, Exception innerException)
        : base(string.Format(CultureInfo.InvariantCulture, format, detail), innerException) {
        this.exitCode = FailureExitCode;
    }
    protected AnalysisException(SerializationInfo info, StreamingContext context) : base(info, context) {
        exitCode = info.GetInt32("ExitCode");
    }
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
        base.GetObjectData(info, context);
        info.AddValue("ExitCode", exitCode);
    }
    public int ExitCode {
        get {
            return exitCode;
        }
    }
}
