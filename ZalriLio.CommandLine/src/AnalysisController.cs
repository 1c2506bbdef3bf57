/*
 * Drives one command-line exception analysis over an engine session. It configures the session
 * from parsed parameters, loads the framework and assemblies, and queues methods to analyse. It
 * then runs the analysis and hands the results to each registered view with its writer.
 * SetUpFromParameters must run before any assembly or framework load, since it throws once either
 * has happened. Engine messages, handler outcomes and progress all funnel into the Log event
 * through LogMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using ZalriLio.CommandLine.Common;
using ZalriLio.ExceptionHunter.CommandLine.Strings;
using ZalriLio.Exceptions.Analysis;
using ZalriLio.Exceptions.Engine;
using Mono.Cecil;

internal sealed class AnalysisController : Component, IAnalysisController, IMessageTarget {
	/// <summary>
	/// Created in the constructor and owned here; Dispose disposes it.
	/// </summary>
	private readonly IEngineSession engineSession;
	private bool m_force;
	private bool m_verbose;
	/// <summary>
	/// Set by LoadFramework; along with loadedAssemblies it makes SetUpFromParameters refuse to
	/// run.
	/// </summary>
	private bool loadedFramework;
	private bool loadedAssemblies;
	private int stackDepth;

	/// <summary>
	/// Queued by AddMethodToAnalyse and never cleared, so each PerformAnalysis call analyses every
	/// method added so far.
	/// </summary>
	private readonly List<PendingMethod> pendingMethods = new List<PendingMethod>();
	/// <summary>
	/// Each view is paired with the writer it renders to; the writer may be null, since AddView
	/// checks only the view.
	/// </summary>
	private readonly List<KeyValuePair<IResultsView, TextWriter>> views = new List<KeyValuePair<IResultsView, TextWriter>>();
	/// <summary>
	/// Rebuilt from scratch by each PerformAnalysis run and exposed read-only through Results.
	/// </summary>
	private readonly List<AnalysisResult> methodExceptions = new List<AnalysisResult>();

	/// <summary>
	/// Subscribes to session events so that each newly loaded assembly is logged at verbose level.
	/// </summary>
	public AnalysisController() {
		engineSession = EngineFactory.CreateSession();
		engineSession.NewAssemblyLoaded += OnNewAssemblyLoaded;
		engineSession.SearchIndexUpdated += OnSearchIndexUpdated;
	}

	/// <summary>
	/// Tells each view it is leaving before the list is cleared, then disposes the session this
	/// controller owns.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing) {
			foreach(KeyValuePair<IResultsView, TextWriter> view in views) {
				view.Key.RemovedFromController(this);
			}
			views.Clear();
			engineSession.Dispose();
		}
		base.Dispose(disposing);
	}

	private event EventHandler<ExceptionThrownEventArgs> exceptionThrown;
	public event EventHandler<ExceptionThrownEventArgs> ExceptionThrown {
		add { exceptionThrown += value; }
		remove { exceptionThrown -= value; }
	}

	private event EventHandler<LogEventArgs> logMessage;
	public event EventHandler<LogEventArgs> Log {
		add { logMessage += value; }
		remove { logMessage -= value; }
	}

	private event EventHandler analysisCompleted;
	public event EventHandler Completed {
		add { analysisCompleted += value; }
		remove { analysisCompleted -= value; }
	}

	/// <summary>
	/// Lets ExceptionThrown handlers choose the outcome. If Rethrow is false, the exception is
	/// wrapped in a HandlerFailureException. An empty ErrorMessage skips logging, and a null one
	/// falls back to ex.Message. Without OutputAsWarning an AnalysisException is thrown; otherwise
	/// a warning is logged and true is returned.
	/// </summary>
	public bool OnExceptionThrown(Exception ex) {
		ExceptionThrownEventArgs eventArgs = new ExceptionThrownEventArgs(ex);
		if (exceptionThrown != null) {
			exceptionThrown(this, eventArgs);
		}

		if (!eventArgs.Rethrow) {
			throw new HandlerFailureException(ExceptionStrings.ErrorInternal, ex);
		}

		if (eventArgs.ErrorMessage != String.Empty) {
			if (eventArgs.ErrorMessage == null) {
				eventArgs.ErrorMessage = ex.Message;
			}

			LogMessage((eventArgs.OutputAsWarning ? LogPriority.Warning : LogPriority.Error), eventArgs.ErrorMessage);
		}

		if (!eventArgs.OutputAsWarning) {
			throw new AnalysisException(ExceptionStrings.ErrorAnalysisFailed, eventArgs.ErrorMessage, ex);
		}
	
		return true;
	}

	/// <summary>
	/// The message is always run through String.Format, even with no arguments, so any literal
	/// braces in it must be doubled.
	/// </summary>
	public void LogMessage(LogPriority priority, string message, params object[] format) {
		string fullMessage = String.Format(message, format);
		if (logMessage != null) {
			logMessage(this, new LogEventArgs(priority, fullMessage));
		}

	}

	/// <summary>
	/// The view is told it was added only after it is in the list.
	/// </summary>
	public void AddView(IResultsView view, TextWriter output) {
		if (view == null) {
			throw new ArgumentNullException("view");
		}
		
		views.Add(new KeyValuePair<IResultsView, TextWriter>(view, output));
		view.AddedToController(this);
	}

	public IEngineSession EngineSession {
		get {
			return engineSession;
		}
	}

	public int StackDepth {
		get {
			return stackDepth;
		}
	}

	/// <summary>
	/// Matches the value case-insensitively, so "ON" gives true and "Off" gives false; a missing
	/// key or any other text, such as "yes", returns defaultValue.
	/// </summary>
	private static bool ParseOnOff(Parameters parameters, string key, bool defaultValue) {
		string value = parameters[key] != null ? parameters[key].ToString() : null;
		if (value == null) {
			return defaultValue;
		}
		if (value.ToLowerInvariant() == "on") {
			return true;
		}
		if (value.ToLowerInvariant() == "off") {
			return false;
		}
		return defaultValue;
	}

	/// <summary>
	/// An absent key or unparsable text, such as "ten", yields defaultValue instead of an error.
	/// </summary>
	private static int ParseInt32(Parameters parameters, string key, int defaultValue) {
		string value = parameters[key] != null ? parameters[key].ToString() : null;
		if (value == null) {
			return defaultValue;
		}
		int result;
		if (Int32.TryParse(value, out result)) {
			return result;
		}
		return defaultValue;
	}

	/// <summary>
	/// Applies engine options, picks the framework version, logs the resulting configuration and
	/// builds the assembly search path list in a fixed order.
	/// </summary>
	public void SetUpFromParameters(Parameters parameters) {
		if (loadedFramework || loadedAssemblies) {
			throw new InvalidOperationException("Can't set up from parameters once the assemblies are loaded");
		}

		LogMessage(LogPriority.Progress, "");
		LogMessage(LogPriority.Progress, LogStrings.ParamsIntro);

		/**
		 * Options under the analysis category.
		 */
		engineSession.AnalysisOptions.MaxOverrides = ParseInt32(parameters, "maxOverrides", 1);
		// The parameter is inverted: by default ignoreCodeBranches is off, so
		// EliminateCodeBranches is true.
		engineSession.AnalysisOptions.EliminateCodeBranches = !ParseOnOff(parameters, "ignoreCodeBranches", false);
		engineSession.AnalysisOptions.IgnoreChattyClasses = ParseOnOff(parameters, "ignoreChattyClasses", true);
		engineSession.AnalysisOptions.DetectNullReferenceExceptions = ParseOnOff(parameters, "detectNullReferenceExceptions", true);
		engineSession.AnalysisOptions.DetectInvalidCastExceptions = ParseOnOff(parameters, "detectInvalidCastExceptions", true);
		engineSession.AnalysisOptions.UseFastMode = ParseOnOff(parameters, "fastMode", true);
		engineSession.AnalysisOptions.AllowMissingDependencies = ParseOnOff(parameters, "warnOnlyOnMissingReference", false);
		// The mere presence of noGAC turns GAC searching off, whatever value it carries.
		engineSession.SearchGac = (parameters["noGAC"] == null);
		
		/**
		 * Framework options
		 */
		engineSession.AnalysisOptions.FrameworkVersion = NetFrameworkVersion.V2_0;
		// The checks run in order and the last present flag wins, so giving both 1.1 and 3.5
		// selects V3_5, and noFramework overrides them all.
		if (parameters["frameworkVersion1.1"] != null) {
			engineSession.AnalysisOptions.FrameworkVersion = NetFrameworkVersion.V1_1;
		}
		if (parameters["frameworkVersion2.0"] != null) {
			engineSession.AnalysisOptions.FrameworkVersion = NetFrameworkVersion.V2_0;
		}
		if (parameters["frameworkVersion3.0"] != null) {
			engineSession.AnalysisOptions.FrameworkVersion = NetFrameworkVersion.V3_0;
		}
		if (parameters["frameworkVersion3.5"] != null) {
			engineSession.AnalysisOptions.FrameworkVersion = NetFrameworkVersion.V3_5;
		}
		if (parameters["noFramework"] != null) {
			engineSession.AnalysisOptions.FrameworkVersion = NetFrameworkVersion.NotUsed;
		}

		/**
		 * Report options
		 */
		if (parameters["stackDepth"] != null) {
			// Unlike the other numeric options, this uses int.Parse, so non-numeric text raises a
			// FormatException instead of falling back to a default.
			stackDepth = int.Parse(parameters["stackDepth"].ToString());
		}

		LogMessage(LogPriority.Informational, "");
		LogMessage(LogPriority.Informational, LogStrings.ConfigurationReport);

		LogMessage(LogPriority.Verbose, LogStrings.Configuration, "CheckSpecificInstances", engineSession.AnalysisOptions.CheckSpecificInstances);
		LogMessage(LogPriority.Verbose, LogStrings.Configuration, "CheckSpecificParameters", engineSession.AnalysisOptions.CheckSpecificParameters);
		LogMessage(LogPriority.Informational, LogStrings.Configuration, "DetectInvalidCastExceptions", engineSession.AnalysisOptions.DetectInvalidCastExceptions);
		LogMessage(LogPriority.Informational, LogStrings.Configuration, "DetectNullReferenceExceptions", engineSession.AnalysisOptions.DetectNullReferenceExceptions);
		LogMessage(LogPriority.Verbose, LogStrings.Configuration, "DoNotFollowGenericInterfaces", engineSession.AnalysisOptions.DoNotFollowGenericInterfaces);
		LogMessage(LogPriority.Informational, LogStrings.Configuration, "FastAnalysis", engineSession.AnalysisOptions.UseFastMode);
		LogMessage(LogPriority.Informational, LogStrings.Configuration, "IgnoreCodeBranches", !engineSession.AnalysisOptions.EliminateCodeBranches);
		LogMessage(LogPriority.Informational, LogStrings.Configuration, "IgnoreChattyClasses", engineSession.AnalysisOptions.IgnoreChattyClasses);
		LogMessage(LogPriority.Informational, LogStrings.Configuration, "MaxOverrides", engineSession.AnalysisOptions.MaxOverrides);
		LogMessage(LogPriority.Verbose, LogStrings.Configuration, "MethodErrorsAreNonFatal", engineSession.AnalysisOptions.MethodErrorsAreNonFatal);
		LogMessage(LogPriority.Informational, LogStrings.Configuration, "SearchGAC", engineSession.SearchGac);
		LogMessage(LogPriority.Informational, LogStrings.Configuration, "WarnOnlyOnMissingReference", engineSession.AnalysisOptions.AllowMissingDependencies);
		switch (engineSession.AnalysisOptions.FrameworkVersion) {
			case NetFrameworkVersion.NotUsed:
				LogMessage(LogPriority.Informational, LogStrings.NoneFramework);
				break;

			case NetFrameworkVersion.V1_1:
				LogMessage(LogPriority.Informational, LogStrings.FrameworkVersion, LogStrings.V1_1);
				break;

			case NetFrameworkVersion.V2_0:
				LogMessage(LogPriority.Informational, LogStrings.FrameworkVersion, LogStrings.V2_0);
				break;

			case NetFrameworkVersion.V3_0:
				LogMessage(LogPriority.Informational, LogStrings.FrameworkVersion, LogStrings.V3_0);
				break;

			case NetFrameworkVersion.V3_5:
				LogMessage(LogPriority.Informational, LogStrings.FrameworkVersion, LogStrings.V3_5);
				break;

			default:
				LogMessage(LogPriority.Warning, LogStrings.UnknownFrameworkVersion);
				break;
		}
		
		// Paths from the command line come first and are made absolute relative to the current
		// directory.
		IList searchPaths = parameters["searchPaths"] as IList;
		List<string> searchPathList = new List<string>();
		if (searchPaths != null) {
			foreach(string path in searchPaths) {
				string fullPath = Path.GetFullPath(path);
				LogMessage(LogPriority.Verbose, LogStrings.CommandLineSearchDirectory, fullPath);
				searchPathList.Add(fullPath);
			}
		}

		// Environment variables next
		string envVariableContents = Environment.GetEnvironmentVariable("RGSEARCHPATHS");
		if (envVariableContents != null) {
			envVariableContents = envVariableContents.Trim();
		}
		if (!string.IsNullOrEmpty(envVariableContents)) {
			// Semicolon-separated entries; empty pieces, such as those from "a;;b", are dropped.
			string[] paths = envVariableContents.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string path in paths) {
				string fullPath = Path.GetFullPath(path);
				LogMessage(LogPriority.Verbose, LogStrings.EnvVarSearchDirectory, fullPath);
				searchPathList.Add(fullPath);
			}
		}

		// Finally, scan through the assemblies passed on the command line to get their
		// paths.
		IList filesToAnalyse = parameters["assembly"] as IList;
		if (filesToAnalyse != null) {
			foreach (string file in filesToAnalyse) {

				try {

					// Each existing assembly file contributes its own directory. This is the only
					// source that checks for duplicates, and only against entries already in the
					// list.
					if (File.Exists(file)) {
						string fullPath = Path.GetFullPath(file);
						string directory = Path.GetDirectoryName(fullPath);
						if (!searchPathList.Contains(directory)) {
							LogMessage(LogPriority.Verbose, LogStrings.InitialSearchDirectory, directory);
							searchPathList.Add(directory);
						}
					}

				}
				catch (IOException) {
				}
			}
		}
		
		// Always search the current directory.
		searchPathList.Add(Path.GetFullPath("."));
		
		// Log all the paths we're searching.
		if (searchPathList.Count > 0) {
			StringBuilder searchPathBuilder = new StringBuilder();
			bool first = true;
			foreach (string s in searchPathList) {
				if (!first) {
					searchPathBuilder.Append("; ");
				}
				searchPathBuilder.Append(s);
				first = false;
			}
			LogMessage(LogPriority.Informational, LogStrings.SearchDirectories, searchPathBuilder.ToString());
		}
		engineSession.SetSearchPaths(searchPathList);
	}
	
	public bool Force {
		get {
			return m_force;
		}
		set {
			m_force = value;
		}
	}

	public bool GetVerbose() {
		return m_verbose;
	}

	public void SetVerbose(bool value) {
		m_verbose = value;
	}

	/// <summary>
	/// The first call marks assemblies as loaded, which blocks any later SetUpFromParameters. The
	/// name is tried as an assembly full name first and as a file path second. If neither yields an
	/// assembly, an AnalysisException is thrown.
	/// </summary>
	public IAssembly LoadAssembly(string name) {
		if (!loadedAssemblies) {
			loadedAssemblies = true;
			LogMessage(LogPriority.ImportantInformational, LogStrings.LoadingAssemblies);
		}
		LogMessage(LogPriority.Progress, LogStrings.FindingAssembly, name);
		IAssembly loadedAssembly = null;
		
		// First, see if it's a full name
		try {
			// An ArgumentException from parsing means the text is not a valid assembly name, so it
			// is treated as a file path instead.
			AssemblyNameReference assemblyName = AssemblyNameReference.Parse(name);
			if (assemblyName != null) {
				loadedAssembly = engineSession.LoadAssembly(name);
			}
		}
		catch (ArgumentException) {
		}
		
		// Then, see if it's a file name
		if (loadedAssembly == null) {
			try {
				string fullName = Path.GetFullPath(name);
				loadedAssembly = engineSession.LoadAssemblyFromFile(fullName);
			}
			catch (IOException) {
				loadedAssembly = null;
			}
		}

		if (loadedAssembly != null) {
			LogMessage(LogPriority.Verbose, LogStrings.FoundAssemblyAt, loadedAssembly.FullName, loadedAssembly.FileName);
			return loadedAssembly;
		}

		LogMessage(LogPriority.Error, LogStrings.CantFindAssembly, name);
		throw new AnalysisException(63);
	}

	public void LoadFramework() {
		LogMessage(LogPriority.ImportantInformational, LogStrings.LoadingFramework);
		engineSession.LoadFramework(engineSession.AnalysisOptions.FrameworkVersion);
		this.loadedFramework = true;
	}

	/// <summary>
	/// Resolves a textual method name against the loaded assemblies; an unresolved name raises an
	/// AnalysisException.
	/// </summary>
	public void AddMethodToAnalyse(string name) {
		IClassMethod method = MethodResolver.ResolveMethod(engineSession, name);
		if (method == null) {

			LogMessage(LogPriority.Error, LogStrings.CantFindMethod, name);
			throw new AnalysisException(61);

		}

		LogMessage(LogPriority.Informational, LogStrings.AddingMethod, method, name);
		AddMethodToAnalyse(method);
	}

	/// <summary>
	/// Interfaces, generic classes, generic methods and abstract methods are rejected with an
	/// AnalysisException, so only concrete, closed methods are queued.
	/// </summary>
	public void AddMethodToAnalyse(IClassMethod method) {
		if (method == null) {
			throw new ArgumentNullException("method");
		}

		if (method.Class != null && method.Class.IsInterface) {
			LogMessage(LogPriority.Error, LogStrings.CantAddInterface, method, method.Class);
			throw new AnalysisException(59);
		}

		if (method.Class != null && method.Class.IsGeneric) {
			LogMessage(LogPriority.Error, LogStrings.CantAddGenericClass, method, method.Class);
			throw new AnalysisException(59);
		}

		if (method.IsGeneric) {
			LogMessage(LogPriority.Error, LogStrings.CantAddGenericMethod, method, method.Class);
			throw new AnalysisException(59);
		}

		if (method.IsAbstract) {
			LogMessage(LogPriority.Error, LogStrings.CantAddAbstractMethod, method, method.Class);
			throw new AnalysisException(59);
		}
		
		pendingMethods.Add(new PendingMethod(method));
	}

	/// <summary>
	/// Does nothing when nothing is queued, which also leaves any earlier Results untouched.
	/// </summary>
	public void PerformAnalysis() {
		if (pendingMethods.Count == 0) {
			return;
		}

		methodExceptions.Clear();

		// Missing assemblies are only reported as warnings when the session was allowed to run
		// without them.
		if (engineSession.AnalysisOptions.AllowMissingDependencies) {
			foreach (string name in engineSession.MissingAssemblies) {
				LogMessage(LogPriority.Warning, LogStrings.MissingAssembly, name);
			}
		}

		LogMessage(LogPriority.ImportantInformational, LogStrings.PerformingAnalysis);
		// Routes engine diagnostics raised during the calculation to AddMessage below.
		engineSession.MessageTarget = this;
		foreach (PendingMethod method in pendingMethods) {
			LogMessage(LogPriority.Progress, String.Format(CultureInfo.InvariantCulture, LogStrings.AnalysisProgress, method.Method));
			IThrownExceptions thrownExceptions = engineSession.CalculateExceptionsThrownByMethod(method.Method);
			methodExceptions.Add(new AnalysisResult(method.Method, thrownExceptions, engineSession));
		}

		LogMessage(LogPriority.ImportantInformational, LogStrings.OutputtingResults);
		// Completed fires after all results are collected but before any view renders them.
		if (analysisCompleted != null) {
			analysisCompleted(this, EventArgs.Empty);
		}
		
		foreach (KeyValuePair<IResultsView, TextWriter> viewOutput in views) {
			
			// A view whose ToString gives "Logger" is announced only at verbose level; all others
			// at informational.
			if (viewOutput.Key.ToString() != "Logger") {
				LogMessage(LogPriority.Informational, LogStrings.ResultsView, viewOutput.Key);
			} else {
				LogMessage(LogPriority.Verbose, LogStrings.ResultsView, viewOutput.Key);
			}
			// Each view gets its own read-only wrapper over the same result list.
			viewOutput.Key.ShowResults(this, new System.Collections.ObjectModel.ReadOnlyCollection<AnalysisResult>(methodExceptions), viewOutput.Value);
		}
	}

	/// <summary>
	/// Maps engine severities to log priorities: errors are logged as informational with a prefix,
	/// warnings are verbose, unknown methods keep their own priority and anything else becomes a
	/// warning.
	/// </summary>
	public void AddMessage(IMessage message) {
		switch (message.Severity) {
		
			case Severity.Error:
				LogMessage(LogPriority.Informational, LogStrings.ErrorType + message.Description);
				break;

			case Severity.Warning:
				LogMessage(LogPriority.Verbose, message.Description);
				break;
		
			case Severity.UnknownMethod:
				LogMessage(LogPriority.UnknownMethod, message.Description);
				break;
		
			default:
				LogMessage(LogPriority.Warning, message.Description);
				break;
		
		}

	}

	/// <summary>
	/// The wrapper reflects the live list, so a later PerformAnalysis run clears and refills what
	/// callers see.
	/// </summary>
	public IEnumerable<AnalysisResult> Results {
		get {
			return new System.Collections.ObjectModel.ReadOnlyCollection<AnalysisResult>(methodExceptions);
		}
	}

	/// <summary>
	/// Holds one queued method until PerformAnalysis runs.
	/// </summary>
	private class PendingMethod {
		public readonly IClassMethod Method;

		public PendingMethod(IClassMethod method) {
			this.Method = method;
		}
	}

	private void OnSearchIndexUpdated(object sender, EventArgs e) {
	}

	private void OnNewAssemblyLoaded(object sender, NewAssemblyEventArgs e) {
		LogMessage(LogPriority.Verbose, LogStrings.AssemblyFound, e.FullName, e.Filename);
	}
}
