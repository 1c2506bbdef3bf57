/*
 * The start of the command-line program: reads the arguments into Parameters, runs the
 * AnalysisController over them and returns its exit code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using ZalriLio.CommandLine.Common;

[assembly: InternalsVisibleTo("ZalriLio.CommandLine.Tests")]

/// <summary>
/// Reads the arguments, attaches the console, file and log views to an AnalysisController, runs it,
/// and turns the outcome into an exit code. A usage error gives 2 and an AnalysisException gives
/// its own code; the result is 0 when Analyse returns, or when its exception is passed to the
/// controller and no AnalysisException follows.
/// </summary>
internal static class Program
{
    /// <summary>
    /// Returned when parsing fails or when no assembly or no method is named.
    /// </summary>
    public const int UsageErrorExitCode = 2;

    // Options given more than once gather into an IList; value options keep the last value; flags take none.
    private static readonly string[] ListOptions = { "assembly", "searchPaths", "method" };
    /// <summary>
    /// These need a value after ':' or '='; given twice, the later value replaces the earlier one.
    /// The value is stored as typed (on, off, a number or a path), with no checks here.
    /// </summary>
    private static readonly string[] ValueOptions = { "maxOverrides", "stackDepth", "ignoreCodeBranches", "ignoreChattyClasses",
        "detectNullReferenceExceptions", "detectInvalidCastExceptions", "fastMode", "warnOnlyOnMissingReference",
        "xmlOutput", "xslt", "xsltOutput", "logFile" };
    /// <summary>
    /// Stored as an empty string, so a flag was given exactly when its lookup is not null; a flag
    /// with a value is a usage error.
    /// </summary>
    private static readonly string[] FlagOptions = { "noGAC", "frameworkVersion1.1", "frameworkVersion2.0", "frameworkVersion3.0",
        "frameworkVersion3.5", "noFramework", "verbose", "force", "help", "?" };

    private const string Usage =
@"Usage: ZalriLio.CommandLine [options] /assembly:<assembly> /method:<method> ...
Reports the exceptions that the named methods can throw.
Options are written /name:value, -name:value or --name=value. An argument that names no option
(such as /home/me/Library.dll) is an assembly.
  /assembly:<file or full name>  an assembly to load (may be repeated)
  /method:<name>                 a method to analyse (may be repeated): Namespace.Class.Method,
                                 Class::Method, Outer.Inner.Method, Class.Class for a constructor,
                                 Method(int, string) to choose an overload
  /searchPaths:<folder>          a folder to search for references (may be repeated; the
                                 environment variable RGSEARCHPATHS adds folders separated by ';')
  /stackDepth:<n>                show each exception's call paths n calls deep (default 0: none)
  /maxOverrides:<n>              overrides of a method to follow (default 1)
  /detectNullReferenceExceptions:on|off  (default on)
  /detectInvalidCastExceptions:on|off    (default on)
  /ignoreCodeBranches:on|off             (default off)
  /ignoreChattyClasses:on|off            (default on)
  /fastMode:on|off                       (default on)
  /warnOnlyOnMissingReference:on|off     (default off)
  /noGAC                         don't search the global assembly cache
  /frameworkVersion1.1, /frameworkVersion2.0, /frameworkVersion3.0, /frameworkVersion3.5,
  /noFramework                   the framework to analyse against (default 2.0)
  /xmlOutput:<file>              write the results as XML
  /xslt:<stylesheet>             transform the XML results with a stylesheet, to the console
  /xsltOutput:<file>             or to this file
  /logFile:<file>                write a log
  /verbose                       log more
  /force                         warn of and skip a malformed, unqualified or ambiguous method
                                 name (a name that finds no method still ends the run: 61)
  /help, /?                      show this text
Exit codes: 0 done, 1 analysis failed, 2 usage error, 63 assembly not found,
61 method not found, 59 interface, generic or abstract method.";

    public static int Main(string[] args)
    {
        return Run(args, Console.Out, Console.Error);
    }

    /// <summary>
    /// Runs the program: results go to <paramref name="output"/>, log messages to <paramref name="log"/>.
    /// </summary>
    internal static int Run(string[] args, TextWriter output, TextWriter log)
    {
        Parameters parameters;
        try
        {
            // A CommandLineUsageException from parsing and the missing-name check below share one
            // catch, so both print the message and the usage text to the log and return 2.
            parameters = ParseArguments(args);
            // Help is checked before the required names, so /help alone succeeds and prints the
            // usage to output rather than to the log.
            if (parameters["help"] != null || parameters["?"] != null)
            {
                output.WriteLine(Usage);
                return 0;
            }
            // Assembly and method are list options, so non-null means at least one was named; a
            // bare argument counts as an assembly.
            if (parameters["assembly"] == null || parameters["method"] == null)
            {
                throw new CommandLineUsageException("Name at least one assembly and one method.");
            }
        }
        catch (CommandLineUsageException ex)
        {
            log.WriteLine(ex.Message);
            log.WriteLine(Usage);
            return UsageErrorExitCode;
        }

        // Everything Analyse opens is listed here right after it is made, so the finally below
        // disposes it even when Analyse throws part way. That finally runs before the using block
        // disposes the controller.
        List<IDisposable> outputs = new List<IDisposable>();
        using (AnalysisController controller = new AnalysisController())
        {
            // Set before anything logs, since the console filter below and the log-file priority
            // in Analyse both read GetVerbose.
            controller.SetVerbose(parameters["verbose"] != null);
            controller.Force = parameters["force"] != null;
            controller.Log += delegate(object sender, LogEventArgs e)
            {
                // LogPriority runs from most to least important, so this passes Error through
                // Progress; Verbose and UnknownMethod messages reach the console only with
                // /verbose.
                if (e.Priority <= LogPriority.Progress || controller.GetVerbose())
                {
                    log.WriteLine(e.Message);
                }
            };
            controller.ExceptionThrown += OnExceptionThrown;
            try
            {
                // AnalysisException is rethrown untouched so the outer catch can return its exit
                // code. Any other exception is handed to the controller, and if that returns
                // without an AnalysisException the run still returns 0.
                try
                {
                    Analyse(controller, parameters, output, outputs);
                }
                catch (AnalysisException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    controller.OnExceptionThrown(ex);
                }
                return 0;
            }
            catch (AnalysisException ex)
            {
                return ex.ExitCode;
            }
            finally
            {
                // Disposing the StreamWriters flushes and closes the XML and XSLT output files.
                foreach (IDisposable disposable in outputs)
                {
                    disposable.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// The log file view is attached first, before the controller is set up or loads anything.
    /// Methods are added after every assembly is loaded, and the result views are attached last,
    /// just before PerformAnalysis.
    /// </summary>
    private static void Analyse(AnalysisController controller, Parameters parameters, TextWriter output, List<IDisposable> outputs)
    {
        string logFile = (string)parameters["logFile"];
        if (logFile != null)
        {
            // With /verbose the file takes every priority down to UnknownMethod, the least
            // important; otherwise it takes Error through Progress, the same cut as the console.
            LogFileView logView = new LogFileView(controller.GetVerbose() ? LogPriority.UnknownMethod : LogPriority.Progress);
            outputs.Add(logView);
            logView.OutputStream = File.Create(logFile);
            controller.AddView(logView, null);
        }

        controller.SetUpFromParameters(parameters);
        controller.LoadFramework();
        // The casts hold because both are list options and Run has checked that each was given.
        foreach (string name in (IList)parameters["assembly"])
        {
            controller.LoadAssembly(name);
        }
        // Names are added one at a time, so when a fault is turned into a warning the remaining
        // names are still added.
        foreach (string name in (IList)parameters["method"])
        {
            try
            {
                controller.AddMethodToAnalyse(name);
            }
            catch (BaseFaultException ex)
            {
                // Returns only when the handler lets the run go on (/force).
                controller.OnExceptionThrown(ex);
            }
        }

        string xmlOutput = (string)parameters["xmlOutput"];
        if (xmlOutput != null)
        {
            StreamWriter writer = new StreamWriter(xmlOutput);
            outputs.Add(writer);
            controller.AddView(new XmlOutputView(xmlOutput), writer);
        }
        string stylesheet = (string)parameters["xslt"];
        string xsltOutput = (string)parameters["xsltOutput"];
        // /xsltOutput without /xslt has no effect. With /xslt, the transformed output goes to that
        // file, or to output when no file is named.
        if (stylesheet != null)
        {
            TextWriter writer = output;
            if (xsltOutput != null)
            {
                StreamWriter fileWriter = new StreamWriter(xsltOutput);
                outputs.Add(fileWriter);
                writer = fileWriter;
            }
            // The stylesheet file is closed as soon as AddView returns, before the analysis runs.
            using (Stream xsltStream = File.OpenRead(stylesheet))
            {
                controller.AddView(new XsltOutputView(xsltOutput, new XmlResultsBuilder(), xsltStream), writer);
            }
        }
        // The console view is left out only when the XSLT result itself goes to output, so the two
        // never share the console.
        if (stylesheet == null || xsltOutput != null)
        {
            controller.AddView(new ConsoleView(), output);
        }

        controller.PerformAnalysis();
    }

    /// <summary>
    /// Asks for a rethrow of every exception. For an AmbiguousMethodException, the logged message
    /// is its own message followed by each alternative on a new line, indented by two spaces. A
    /// warning is requested only for a BaseFaultException while the sender's Force is set, which
    /// requires the sender to be an IAnalysisController.
    /// </summary>
    private static void OnExceptionThrown(object sender, ExceptionThrownEventArgs e)
    {
        e.Rethrow = true;
        AmbiguousMethodException ambiguous = e.Exception as AmbiguousMethodException;
        if (ambiguous != null)
        {
            StringBuilder message = new StringBuilder(ambiguous.Message);
            foreach (string alternative in ambiguous.GetAlternatives())
            {
                message.AppendLine();
                message.Append("  ").Append(alternative);
            }
            e.ErrorMessage = message.ToString();
        }
        e.OutputAsWarning = (e.Exception is BaseFaultException) && ((IAnalysisController)sender).Force;
    }

    private static Parameters ParseArguments(string[] args)
    {
        Parameters parameters = new Parameters();
        foreach (string argument in args)
        {
            // TrimStart removes any number of leading dashes, so -x and --x both count as options;
            // only when no dash was removed is a leading '/' taken off.
            string name = argument.TrimStart('-');
            bool slash = false;
            if (name == argument && argument.StartsWith("/"))
            {
                name = argument.Substring(1);
                slash = true;
            }
            // No prefix at all: the whole argument, such as Library.dll or C:\Lib.dll, is an
            // assembly.
            if (name == argument)
            {
                parameters.AddValue("assembly", argument);
                continue;
            }
            string value = null;
            // Splits at the first ':' or '=', so a value may contain either one.
            // /method:Class::Method gives name method and value Class::Method, and --stackDepth=3
            // gives stackDepth and 3.
            int separator = name.IndexOfAny(new char[] { ':', '=' });
            if (separator >= 0)
            {
                value = name.Substring(separator + 1);
                name = name.Substring(0, separator);
            }
            string option = FindOption(name);
            // Any '/' argument that names no option becomes an assembly. For example,
            // /home/me/Library.dll has no ':' or '=', so its name is home/me/Library.dll, which
            // matches no option. An unknown name fails only with a dash prefix.
            if (option == null && slash)
            {
                // On Linux an absolute path starts with '/' as an option does: it names no option.
                parameters.AddValue("assembly", argument);
                continue;
            }
            if (option == null)
            {
                throw new CommandLineUsageException(string.Format(CultureInfo.InvariantCulture, "Unknown option {0}.", argument));
            }
            if (Array.IndexOf(FlagOptions, option) >= 0)
            {
                if (value != null)
                {
                    throw new CommandLineUsageException(string.Format(CultureInfo.InvariantCulture, "The option {0} takes no value.", option));
                }
                parameters.SetValue(option, string.Empty);
            }
            else if (string.IsNullOrEmpty(value))
            {
                // An empty value, as in /xmlOutput:, is treated like a missing one.
                throw new CommandLineUsageException(string.Format(CultureInfo.InvariantCulture, "The option {0} needs a value: /{0}:value.", option));
            }
            else if (Array.IndexOf(ListOptions, option) >= 0)
            {
                parameters.AddValue(option, value);
            }
            else
            {
                parameters.SetValue(option, value);
            }
        }
        return parameters;
    }

    /// <summary>
    /// Matches case-insensitively across the three lists and returns the spelling from the list, so
    /// /NOGAC and /noGAC store the same key; returns null when nothing matches. No name is in two
    /// lists, so the search order never changes the result.
    /// </summary>
    private static string FindOption(string name)
    {
        foreach (string[] options in new string[][] { ListOptions, ValueOptions, FlagOptions })
        {
            foreach (string option in options)
            {
                if (string.Equals(option, name, StringComparison.OrdinalIgnoreCase))
                {
                    return option;
                }
            }
        }
        return null;
    }
}
