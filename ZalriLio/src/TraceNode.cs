/*
 * Wraps one exception path of the engine and answers the trace view's questions about it, building
 * the tree below it only when asked. Children makes one node per next call, each pointing back to
 * this node, and builds that list once and keeps it. The source location is looked up on first use
 * and kept. The source properties fall back to null, 0 or an empty string when there is no
 * location. The node with no parent is the originating line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// One stack frame of a trace: the call (or throw) at an IL offset of a method, with its source
/// location from the debug information where there is one; the children are the next calls down.
/// </summary>
internal class TraceNode : ITraceNode {

    /// <summary>
    /// Line numbers from here up mark code with no source line (hidden sequence points).
    /// </summary>
    private const int NoSourceLine = 16000000;

    private readonly AnalysisSession session;
    private readonly IExceptionPath path;
    private readonly TraceNode parent;
    private IList<ITraceNode> children;
    /// <summary>
    /// A separate flag is needed because null is a valid, cached answer; without it, a frame with
    /// no location would be looked up on every access.
    /// </summary>
    private bool located;
    private IDebugLocation location;

    internal TraceNode(AnalysisSession session, IExceptionPath path, TraceNode parent) {
        this.session = session;
        this.path = path;
        this.parent = parent;
    }

    private IDebugLocation Location {
        get {
            if (!located) {
                location = FindLocation();
                located = true;
            }
            return location;
        }
    }

    private IDebugLocation FindLocation() {
        IClassMethod method = path.Method;
        if (method == null) {
            return null;
        }
        try {
            IDebugInformation info = session.EngineSession.GetDebugInformationForClass(method.Class);
            if (info == null) {
                return null;
            }
            IDebugLocation found = info.LocationForOffset(method, path.Offset);
            // Lines of NoSourceLine or above count as no location. So do a missing method, missing
            // class debug information, or a method the engine cannot find.
            return (found != null && found.LineNumber < NoSourceLine) ? found : null;
        } catch (CouldNotLocateMethodException) {
            return null;
        }
    }

    public bool IsExactClass {
        get { return path.ExactClass; }
    }

    public bool HasChildren {
        get { return ChildCount > 0; }
    }

    public bool IsOriginatingLine {
        get { return parent == null; }
    }

    public int ChildCount {
        get { return Children.Count; }
    }

    public IList<ITraceNode> Children {
        get {
            if (children == null) {
                List<ITraceNode> nodes = new List<ITraceNode>();
                IEnumerable<IExceptionPath> nextCalls = path.NextCall;
                if (nextCalls != null) {
                    foreach (IExceptionPath nextCall in nextCalls) {
                        nodes.Add(new TraceNode(session, nextCall, this));
                    }
                }
                children = nodes.AsReadOnly();
            }
            return children;
        }
    }

    public IMethod Method {
        // Assumes the session's ObjectResolver is a DotNetObjectResolver; the cast throws
        // otherwise.
        get { return ((DotNetObjectResolver)session.ObjectResolver)[path.Method]; }
    }

    public string SourceFilename {
        get { return (Location == null) ? null : Location.Filename; }
    }

    public bool IsSourceFileValid {
        get {
            string filename = SourceFilename;
            // Checks the disk on each call; the result is not cached.
            return filename != null && File.Exists(filename);
        }
    }

    public int LineNumber {
        get { return (Location == null) ? 0 : Location.LineNumber; }
    }

    public int ColumnNumber {
        get { return (Location == null) ? 0 : Location.CharacterNumber; }
    }

    public bool HasDebugInfo {
        get { return Location != null; }
    }

    public string StackFrameString {
        // Joins the class's full name and the method name with "::", giving for example
        // "A.B::Run".
        get { return string.Format(CultureInfo.InvariantCulture, "{0}::{1}", path.Method.Class.FullName, path.Method.Name); }
    }

    public string DebugInfoString {
        get {
            if (Location == null) {
                return string.Empty;
            }
            // Gives the file name followed by the line and column in parentheses, for example
            // "a.cs(12,5)".
            return string.Format(CultureInfo.InvariantCulture, "{0}({1},{2})", SourceFilename, LineNumber, ColumnNumber);
        }
    }

    public string AssemblyString {
        get { return path.Method.Class.AssemblyName; }
    }

    public override string ToString() {
        return StackFrameString;
    }
}
