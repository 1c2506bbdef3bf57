using System;
using System.Globalization;
using System.Text;

internal sealed partial class LogFileView
{
    /// <summary>
    /// Writes a message of the controller's log to the file, stamped with the time since the log
    /// started, when its priority is at least as important as the one the log was given.
    /// </summary>
    public void LogMessage(object sender, LogEventArgs e)
    {
        lock (logLock)
        {
            if (logStream == null || e.Priority > minPriority)
            {
                return;
            }
            TimeSpan elapsed = DateTime.Now - applicationStarted;
            string line = string.Format(CultureInfo.InvariantCulture, "{0:hh\\:mm\\:ss\\.fff} {1}{2}", elapsed, e.Message, Environment.NewLine);
            byte[] bytes = Encoding.UTF8.GetBytes(line);
            logStream.Write(bytes, 0, bytes.Length);
            logStream.Flush();
        }
    }
}
