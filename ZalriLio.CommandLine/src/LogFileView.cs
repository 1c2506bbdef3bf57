/*
 * Turns analysis activity into log entries. Once added to a controller, the view subscribes
 * LogMessage to the controller's Log event. ShowResults uses WriteLog to write a priority-0 entry
 * for each analysed source and each reported exception class. It writes nothing until OutputStream
 * is assigned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZalriLio.ExceptionHunter.CommandLine.Strings;

internal sealed partial class LogFileView : IResultsView, IDisposable
{
    /// <summary>
    /// Guards subscribing and unsubscribing LogMessage on a controller's Log event.
    /// </summary>
    readonly object logLock;
    LogPriority minPriority;
    Stream logStream;
    int previousIndentLevel;
    readonly DateTime applicationStarted;

    public LogFileView(LogPriority minPriority)
    {
        logLock = new object();
        this.minPriority = minPriority;
        applicationStarted = DateTime.Now;
    }

    /// <summary>
    /// Clearing the field makes a second Dispose call do nothing.
    /// </summary>
    public void Dispose()
    {
        if (logStream != null)
        {
            logStream.Close();
            logStream = null;
        }
    }

    public Stream OutputStream
    {
        get
        {
            return logStream;
        }
        // The previous stream is closed before it is replaced, so the view owns any stream it is
        // given; assigning null closes the current one and makes ShowResults a no-op.
        set
        {
            if (logStream != null)
            {
                logStream.Close();
                logStream.Dispose();
            }
            logStream = value;
        }
    }

    #region IResultsView Members

    public void AddedToController(IAnalysisController controller)
    {
        lock (logLock)
        {
            controller.Log += LogMessage;
        }
    }

    public void RemovedFromController(IAnalysisController controller)
    {
        lock (logLock)
        {
            controller.Log -= LogMessage;
        }
    }

    public void ShowResults(IAnalysisController controller, IEnumerable<AnalysisResult> results, TextWriter outputStream)
    {
        if (logStream == null)
        {
            return;
        }

        foreach (AnalysisResult result in results)
        {
            WriteLog(0, LogStrings.AnalysedInLogFile, result.SourceName);
            foreach (ZalriLio.Exceptions.Engine.IExceptionPath path in result.Path.Exceptions)
            {
                if (path.ExactClass)
                {
                    WriteLog(0, LogStrings.ExceptionFoundInLogFile, path.ExceptionClass);
                }
                else
                {
                    WriteLog(0, LogStrings.SubclassedExceptionFoundInLogFile, path.ExceptionClass);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Formats the message with the invariant culture and routes it through LogMessage, the same
    /// handler the controller's Log event calls.
    /// </summary>
    public void WriteLog(LogPriority priority, string message, params object[] args)
    {
        LogMessage(this, new LogEventArgs(priority, string.Format(CultureInfo.InvariantCulture, message, args)));
    }

    public override string ToString()
    {
        return "Logger";
    }        
}
