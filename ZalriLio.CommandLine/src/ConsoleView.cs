/*
 * Prints analysis results as plain text. For each analysed source, ShowResults groups the reported
 * exception paths under one display name per exception class and sorts those names. When the
 * controller's StackDepth is positive, it passes each path to the recursive PrintPath, which draws
 * an indented call tree capped at that depth and takes source locations from the controller's
 * engine session. The controller hooks do nothing, so the view keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ZalriLio.ExceptionHunter.CommandLine.Strings;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Engine;

internal sealed class ConsoleView : IResultsView
{
    #region IResultsView Members

    public void AddedToController(IAnalysisController controller)
    {
    }

    public void RemovedFromController(IAnalysisController controller)
    {
    }

    public void ShowResults(IAnalysisController controller, IEnumerable<AnalysisResult> results, TextWriter outputStream)
    {
        // Puts the blank separator line between results, never before the first one.
        bool first = true;
        foreach (AnalysisResult result in results)
        {
            if (!first)
            {
                outputStream.WriteLine();
            }

            outputStream.WriteLine(ResultStrings.ExceptionsFrom, result.SourceName);
            // Keys are display names, and exact and inexact classes are formatted from different
            // resource strings, so the same class can land in two separate groups.
            Dictionary<string, List<IExceptionPath>> exceptionDictionary = new Dictionary<string, List<IExceptionPath>>();
            foreach (IExceptionPath path in result.Path.Exceptions)
            {
                string name;
                if (path.ExactClass)
                {
                    name = string.Format(CultureInfo.InvariantCulture, ResultStrings.ExceptionName, path.ExceptionClass);
                }
                else
                {
                    name = string.Format(CultureInfo.InvariantCulture, ResultStrings.InexactExceptionName, path.ExceptionClass);
                }
                List<IExceptionPath> paths;
                if (!exceptionDictionary.TryGetValue(name, out paths))
                {
                    paths = exceptionDictionary[name] = new List<IExceptionPath>();
                }
                paths.Add(path);
            }

            List<string> exceptionNames = new List<string>(exceptionDictionary.Keys);
            // Exact-class groups sort before inexact ones, judged by the first path in each group;
            // ties fall back to a case-insensitive invariant comparison of the names.
            exceptionNames.Sort(delegate(string a, string b)
            {
                if (exceptionDictionary[a][0].ExactClass && !exceptionDictionary[b][0].ExactClass)
                {
                    return -1;
                }
                else if (!exceptionDictionary[a][0].ExactClass && exceptionDictionary[b][0].ExactClass)
                {
                    return 1;
                }
                else
                {
                    return string.Compare(a, b, true, CultureInfo.InvariantCulture);
                }
            });

            foreach (string exceptionName in exceptionNames)
            {
                outputStream.WriteLine(exceptionName);
                // With a StackDepth of zero or less only the names are listed; otherwise each
                // group gets its trees followed by a blank line.
                if (controller.StackDepth > 0)
                {
                    outputStream.WriteLine("  |");
                    foreach (IExceptionPath path in exceptionDictionary[exceptionName])
                    {
                        PrintPath(outputStream, controller.EngineSession, path, controller.StackDepth, 0);
                    }
                    outputStream.WriteLine();
                }
            }

            first = false;
        }
    }

    /// <summary>
    /// Draws one node and recurses into its NextCall children with depth + 1. The prefix grows by
    /// one dash per level, so depth 0 gives "  +- " and depth 2 gives "  +--- ". A node at depth
    /// maximumDepth - 1 that has children prints a single ThrownMore line in their place.
    /// </summary>
    static private void PrintPath(TextWriter outputStream, IEngineSession session, IExceptionPath path, int maximumDepth, int depth)
    {
        if (path == null)
        {
            return;
        }

        StringBuilder prefix = new StringBuilder("  +-");
        for (int index = 0; index < depth; index++)
        {
            prefix.Append('-');
        }
        outputStream.Write(prefix + " ");

        if (depth >= maximumDepth)
        {
            outputStream.WriteLine(ResultStrings.ThrownMore);
            return;
        }

        outputStream.Write("{0}::{1}", path.Method.Class, path.Method.Name);
        // A CouldNotLocateMethodException from the debug lookup is swallowed, so the node still
        // shows Class::Name, just without a location line.
        try
        {
            IDebugInformation info = session.GetDebugInformationForClass(path.Method.Class);
            if (info != null)
            {
                IDebugLocation location = info.LocationForOffset(path.Method, path.Offset);
                // Locations with a line number of 16000000 or more are not printed.
                if ((location != null) &&
                    (location.LineNumber < 16000000))
                {
                    outputStream.WriteLine();
                    outputStream.Write("  |  ");
                    for (int index = 0; index < depth; index++)
                    {
                        outputStream.Write(' ');
                    }
                    outputStream.Write(ResultStrings.ThrownLocation, location.Filename, location.LineNumber, location.CharacterNumber);
                }
            }
        }
        catch (CouldNotLocateMethodException)
        {
        }
        outputStream.WriteLine();
        if (path.NextCall != null)
        {
            // With maximumDepth 2, a child at depth 1 that has calls of its own hits 1 + 1 = 2, so
            // one "  +--- " ThrownMore line stands in for them.
            if (depth + 1 >= maximumDepth)
            {
                outputStream.Write(prefix + "- ");
                outputStream.WriteLine(ResultStrings.ThrownMore);
                return;
            }
            foreach (IExceptionPath nextPath in path.NextCall)
            {
                PrintPath(outputStream, session, nextPath, maximumDepth, depth + 1);
            }
        }
    }

    #endregion

    public override string ToString()
    {
        return "Console";
    }
}
