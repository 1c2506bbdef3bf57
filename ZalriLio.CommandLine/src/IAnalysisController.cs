/*
 * The controller contract the views and the exception handler see. Program calls it in this order:
 * SetUpFromParameters, LoadFramework, LoadAssembly and AddMethodToAnalyse for each name, AddView,
 * then PerformAnalysis, whose results reach the views, with errors and log text raised as events.
 */
using System;
using System.Collections.Generic;
using ZalriLio.CommandLine.Common;
using ZalriLio.Exceptions.Engine;

internal interface IAnalysisController : IDisposable
{
    event EventHandler<ExceptionThrownEventArgs> ExceptionThrown;
    event EventHandler<LogEventArgs> Log;
    event EventHandler Completed;

    bool OnExceptionThrown(Exception ex);
    void LogMessage(LogPriority priority, string message, params object[] format);
    IEngineSession EngineSession { get; }
    int StackDepth { get; }
    void AddView(IResultsView view, System.IO.TextWriter output);
    void SetUpFromParameters(Parameters parameters);
    bool Force { get; set; }
    void LoadFramework();
    IAssembly LoadAssembly(string name);
    void AddMethodToAnalyse(string name);
    void AddMethodToAnalyse(IClassMethod method);
    void PerformAnalysis();
    IEnumerable<AnalysisResult> Results { get; }
}
