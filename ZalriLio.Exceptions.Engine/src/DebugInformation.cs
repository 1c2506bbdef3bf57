/*
 * Opens the debug symbols of an assembly file and maps its methods, or single IL offsets inside
 * them, to source locations. The constructor hands the assembly file to SymBinder to get an
 * ISymbolReader; any failure becomes
 * NoDebugInformationException. Each lookup turns a method into a symbol token, reads that method's
 * sequence points, and wraps the chosen ones in a location object. A single static lock serialises
 * construction, disposal, lookups and every later read of the symbol documents held by those
 * location objects.
 */
using System.Collections.Generic;
using System.Diagnostics.SymbolStore;
using ZalriLio.Exceptions.Engine.Internal;
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;

sealed class DebugInformation : IDebugInformation
{
    #region constructors
    /// <summary>
    /// Maps a symbol document's language GUID to the Language reported by location objects;
    /// ConvertLanguage reports any GUID missing here as Language.Unknown.
    /// </summary>
    static DebugInformation()
    {
        _debugSupport = new object();
        _guidsToLanguages = new Dictionary<Guid, Language>();
        _guidsToLanguages[new Guid("{63a08714-fc37-11d2-904c-00c04fa302a1}")] = Language.C;
        _guidsToLanguages[new Guid("{3a12d0b7-c26c-11d0-b442-00a0244a1dd2}")] = Language.CPlusPlus;
        _guidsToLanguages[new Guid("{3f5162f8-07c6-11d3-9053-00c04fa302a1}")] = Language.CSharp;
        _guidsToLanguages[new Guid("{3a12d0b8-c26c-11d0-b442-00a0244a1dd2}")] = Language.VisualBasic;
        _guidsToLanguages[new Guid("{3a12d0b4-c26c-11d0-b442-00a0244a1dd2}")] = Language.Java;
        _guidsToLanguages[new Guid("{af046cd1-d0e1-11d2-977c-00a0c9b4d50c}")] = Language.Cobol;
        _guidsToLanguages[new Guid("{af046cd2-d0e1-11d2-977c-00a0c9b4d50c}")] = Language.Pascal;
        _guidsToLanguages[new Guid("{af046cd3-d0e1-11d2-977c-00a0c9b4d50c}")] = Language.ILAssembly;
        _guidsToLanguages[new Guid("{3a12d0b6-c26c-11d0-b442-00a0244a1dd2}")] = Language.JavaScript;
        _guidsToLanguages[new Guid("{4b35fde8-07c6-11d3-9053-00c04fa302a1}")] = Language.ManagedCPlusPlus;
        _guidsToLanguages[new Guid("{0d9b9f7b-6611-11d3-bd2a-0000f80849bd}")] = Language.Unknown;
    }

    /// <summary>
    /// Runs entirely under the shared static lock, so no other instance can be built or queried
    /// meanwhile; both arguments are required.
    /// </summary>
    public DebugInformation(IAssembly assembly, string assemblyFilename)
    {
        lock (_debugSupport)
        {
            _symbolBinder = new SymBinder();

            if (assembly == null)
            {
                throw new ArgumentNullException("assembly", ExceptionMessages.be());
            }

            if (assemblyFilename == null)
            {
                throw new ArgumentNullException("assemblyFilename", ExceptionMessages.bu());
            }

            try
            {
                _assembly = assembly;
                // The symbols are read by the program's own SymBinder over Mono.Cecil, which opens
                // the assembly file itself: the COM metadata dispenser (ole32) the Windows binder
                // needs does not exist here, so no importer is passed. The reader looks for the
                // symbols in the assembly's own directory.
                _binder = _symbolBinder.GetReader(IntPtr.Zero, assemblyFilename, Path.GetDirectoryName(assemblyFilename));

                if (_binder == null)
                {
                    //This path will execute if there's no .pdb providing debug information
                    throw new NoDebugInformationException(assembly.FullName, string.Format(CultureInfo.InvariantCulture, ExceptionMessages.U(), assembly.FullName));
                }
            }
            catch (NoDebugInformationException)
            {
                // Rethrown unchanged so the null-reader case is not wrapped a second time by the
                // general catch.
                throw;
            }
            catch (Exception ex)
            {
                throw new NoDebugInformationException(assembly.FullName, string.Format(CultureInfo.InvariantCulture, ExceptionMessages.Z(), assembly.FullName), ex);
            }
        }
    }
    #endregion

    #region IDebugInformation Members

    /// <summary>
    /// Drops the reader and binder, after which every lookup throws ObjectDisposedException because
    /// each one checks for a null reader first; calling Dispose again has no further effect.
    /// </summary>
    public void Dispose()
    {
        lock (_debugSupport)
        {
            _binder = null;
            _symbolBinder = null;
        }
    }

    public IAssembly SourceAssembly
    {
        get
        {
            return _assembly;
        }
    }

    /// <summary>
    /// Only methods that implement ISymbolTokenHolder and carry a token can be looked up; for any
    /// other method this returns null, which callers turn into a null location. Callers hold the
    /// static lock while calling it.
    /// </summary>
    private ISymbolMethod SymbolMethodForMethod(IClassMethod method)
    {            
        if (_binder == null)
        {
            throw new ObjectDisposedException("CorDbgInformation");
        }

        uint? methodToken = null;
        ISymbolTokenHolder tokenHolder = method as ISymbolTokenHolder;
        if (tokenHolder != null)
        {
            methodToken = tokenHolder.SymbolToken;
        }

        if (!methodToken.HasValue)
        {
            return null;
        }

        ISymbolMethod symbolMethod = _binder.GetMethod(new SymbolToken((int)methodToken.GetValueOrDefault()));
        return symbolMethod;
    }

    /// <summary>
    /// Describes the whole method as a range from its first sequence point to the end of its last.
    /// Returns null when no token, symbol method or sequence points exist, or when the first or
    /// last point lacks a document or names no local file. Throws for a null method, a method from
    /// another assembly, or a disposed instance; other failures are wrapped in
    /// CouldNotLocateMethodException.
    /// </summary>
    public IDebugLocation LocationForMethod(IClassMethod method)
    {
        if (_binder == null)
        {
            throw new ObjectDisposedException("CorDbgInformation");
        }

        if (method == null)
        {
            throw new ArgumentNullException("method", ExceptionMessages.aD());
        }

        if (method.Class.AssemblyName != _assembly.FullName)
        {
            throw new MethodNotInAssemblyException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.aP(), method, _assembly.FullName));
        }

        IDebugLocation location;
        lock (_debugSupport)
        {
            try
            {
                ISymbolMethod symbolMethod = SymbolMethodForMethod(method);
                if (symbolMethod == null)
                {
                    return null;
                }

                int sequenceCount = symbolMethod.SequencePointCount;
                if (sequenceCount <= 0)
                {
                    return null;
                }

                // GetSequencePoints fills these arrays in parallel, so index i of each array
                // describes sequence point i.
                ISymbolDocument[] docs = new ISymbolDocument[sequenceCount];
                int[] startLines = new int[sequenceCount];
                int[] startColumns = new int[sequenceCount];
                int[] endLines = new int[sequenceCount];
                int[] endColumns = new int[sequenceCount];
                int[] offsets = new int[sequenceCount];

                symbolMethod.GetSequencePoints(offsets, docs, startLines, startColumns, endLines, endColumns);

                //Return no location when the symbols don't point to a file
                if (docs[0] == null || docs[docs.Length - 1] == null)
                {
                    return null;
                }

                // Only the first and last documents are checked, because the range takes Filename
                // and Language from the first and FinalLocation from the last.
                Uri uriStart = new Uri(docs[0].URL);
                Uri uriEnd = new Uri(docs[docs.Length - 1].URL);
                if (!uriStart.IsFile || !uriEnd.IsFile)
                {
                    return null;
                }

                startLines[startLines.Length - 1] = endLines[endLines.Length - 1];
                startColumns[startColumns.Length - 1] = endColumns[endColumns.Length - 1];

                location = new SequencePointRangeLocation(docs, startLines, startColumns);
            }
            catch (Exception ex)
            {
                throw new CouldNotLocateMethodException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.aa(), method), ex);
            }
        }

        return location;
    }

    /// <summary>
    /// Picks the sequence point that covers an IL offset: the last one, in returned order, whose
    /// offset is at or below ilOffset. Example: for offsets {0, 6, 14}, ilOffset 10 picks index 1,
    /// ilOffset 20 picks index 2, and ilOffset -1 matches none and throws
    /// ILOffsetNotFoundException. Null is returned under the same conditions as LocationForMethod,
    /// judged on the chosen point only.
    /// </summary>
    public IDebugLocation LocationForOffset(IClassMethod method, int ilOffset)
    {
        if (_binder == null)
        {
            throw new ObjectDisposedException("CorDbgInformation");
        }

        if (method == null)
        {
            throw new ArgumentNullException("method", ExceptionMessages.aE());
        }

        if (method.Class.AssemblyName != _assembly.FullName)
        {
            throw new MethodNotInAssemblyException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.aP(), method, _assembly.FullName));
        }

        IDebugLocation location;
        lock (_debugSupport)
        {
            try
            {
                ISymbolMethod symbolMethod = SymbolMethodForMethod(method);
                if (symbolMethod == null)
                {
                    return null;
                }

                int sequenceCount = symbolMethod.SequencePointCount;
                if (sequenceCount <= 0)
                {
                    return null;
                }

                ISymbolDocument[] docs = new ISymbolDocument[sequenceCount];
                int[] startLines = new int[sequenceCount];
                int[] startColumns = new int[sequenceCount];
                int[] endLines = new int[sequenceCount];
                int[] endColumns = new int[sequenceCount];
                int[] offsets = new int[sequenceCount];

                symbolMethod.GetSequencePoints(offsets, docs, startLines, startColumns, endLines, endColumns);

                int targetOffsetIndex = -1;
                // The loop never stops early, so the result is the last qualifying index; this
                // finds the covering point when offsets come back in ascending order.
                for (int i = 0; i < offsets.Length; ++i)
                {
                    if (offsets[i] <= ilOffset)
                    {
                        targetOffsetIndex = i;
                    }
                }

                if (targetOffsetIndex == -1)
                {
                    throw new ILOffsetNotFoundException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.bp(), ilOffset, method));
                }

                if (docs[targetOffsetIndex] == null)
                {
                    return null;
                }

                //Return no location when the symbols don't point to a file
                Uri uriStart = new Uri(docs[targetOffsetIndex].URL);
                if (!uriStart.IsFile)
                {
                    return null;
                }

                // Keeps both the start and the end of this one point; nothing is overwritten here,
                // unlike the range case.
                location = new SequencePointLocation(docs[targetOffsetIndex], startLines[targetOffsetIndex], startColumns[targetOffsetIndex], endLines[targetOffsetIndex], endColumns[targetOffsetIndex]);
            }
            catch (DebugException)
            {
                // DebugException instances pass through unchanged; anything else is wrapped with
                // the method and the offset in the message.
                throw;
            }
            catch (Exception ex)
            {
                throw new CouldNotLocateMethodException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.ab(), method, ilOffset), ex);
            }
        }
        return location;
    }
    #endregion

    #region static helper methods
    private static string LocationForDebugging(IDebugLocation loc)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Path.GetFileName(loc.Filename), loc.LineNumber);
    }

    private static Language ConvertLanguage(ISymbolDocument doc)
    {
        Language language;
        if (_guidsToLanguages.TryGetValue(doc.Language, out language))
        {
            return language;
        }

        return Language.Unknown;
    }
    #endregion

    #region private classes
    /// <summary>
    /// A fixed end point returned by FinalLocation of the other location types; all its values are
    /// copied in at creation, so reading them needs no lock.
    /// </summary>
    sealed class SimpleDebugLocation : IDebugLocation
    {
        private readonly string _filename;
        private readonly int _lineNumber;
        private readonly int _characterNumber;
        private readonly Language _language;

        public SimpleDebugLocation(string filename, int lineNumber, int characterNumber, Language language)
        {
            this._filename = filename;
            this._lineNumber = lineNumber;
            this._characterNumber = characterNumber;
            this._language = language;
        }

        public string Filename
        {
            get
            {
                return this._filename;
            }
        }

        public Language Language
        {
            get
            {
                return this._language;
            }
        }

        public int LineNumber
        {
            get
            {
                return this._lineNumber;
            }
        }

        public int CharacterNumber
        {
            get
            {
                return this._characterNumber;
            }
        }

        /// <summary>
        /// A simple location is already an end point and has no further one, so this always throws.
        /// </summary>
        public IDebugLocation FinalLocation
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string ToString()
        {
            return DebugInformation.LocationForDebugging(this);
        }
    }

    /// <summary>
    /// Whole-method location built by LocationForMethod from the arrays of all its sequence points,
    /// which it keeps by reference without copying. The start properties read index 0, and
    /// FinalLocation reads the last index, which already holds the method's end.
    /// </summary>
    sealed class SequencePointRangeLocation : IDebugLocation
    {
        private readonly ISymbolDocument[] _doc;
        private readonly int[] _docLines;
        private readonly int[] _docColumns;

        public SequencePointRangeLocation(ISymbolDocument[] doc, int[] docLines, int[] docColumns)
        {
            this._doc = doc;
            this._docLines = docLines;
            this._docColumns = docColumns;
        }

        public string Filename
        {
            get
            {
                string uri;
                // Document reads take the shared static lock that also guards the reader; the file
                // URL is returned as a local path.
                lock (_debugSupport)
                {
                    uri = new Uri(this._doc[0].URL).LocalPath;
                }
                return uri;
            }
        }

        public Language Language
        {
            get
            {
                Language language;
                lock (_debugSupport)
                {
                    language = DebugInformation.ConvertLanguage(this._doc[0]);
                }
                return language;
            }
        }

        public int LineNumber
        {
            get
            {
                return this._docLines[0];
            }
        }

        public int CharacterNumber
        {
            get
            {
                return this._docColumns[0];
            }
        }

        public IDebugLocation FinalLocation
        {
            get
            {
                IDebugLocation location;
                lock (_debugSupport)
                {
                    int i = this._doc.Length - 1;
                    location = new SimpleDebugLocation(new Uri(this._doc[i].URL).LocalPath, this._docLines[i], this._docColumns[i], ConvertLanguage(this._doc[i]));
                }

                return location;
            }
        }

        public override string ToString()
        {
            return DebugInformation.LocationForDebugging(this);
        }
    }

    /// <summary>
    /// A single sequence point from LocationForOffset: LineNumber and CharacterNumber give its
    /// start, and FinalLocation gives its end.
    /// </summary>
    sealed class SequencePointLocation : IDebugLocation
    {
        private readonly ISymbolDocument _doc;
        private readonly int _beginLine;
        private readonly int _beginColumn;
        private readonly int _endLine;
        private readonly int _endColumn;

        public SequencePointLocation(ISymbolDocument document, int startLine, int startColumn, int endLine, int endColumn)
        {
            this._doc = document;
            this._beginLine = startLine;
            this._beginColumn = startColumn;
            this._endLine = endLine;
            this._endColumn = endColumn;
        }

        public string Filename
        {
            get
            {
                string uri;
                lock (_debugSupport)
                {
                    uri = new Uri(this._doc.URL).LocalPath;
                }
                return uri;
            }
        }

        public Language Language
        {
            get
            {
                Language language;
                lock (_debugSupport)
                {
                    language = DebugInformation.ConvertLanguage(this._doc);
                }
                return language;
            }
        }

        public int LineNumber
        {
            get
            {
                return this._beginLine;
            }
        }

        public int CharacterNumber
        {
            get
            {
                return this._beginColumn;
            }
        }

        public IDebugLocation FinalLocation
        {
            get
            {
                IDebugLocation location;
                lock (_debugSupport)
                {
                    location = new SimpleDebugLocation(new Uri(this._doc.URL).LocalPath, this._endLine, this._endColumn, ConvertLanguage(this._doc));
                }
                return location;
            }
        }

        public override string ToString()
        {
            return DebugInformation.LocationForDebugging(this);
        }
    }
    #endregion

    #region fields & members
    /// <summary>
    /// Static lock shared by all instances and the nested location types, so all symbol store
    /// access in the process runs one call at a time.
    /// </summary>
    static object _debugSupport;
    static Dictionary<Guid, Language> _guidsToLanguages;
    SymBinder _symbolBinder;
    readonly IAssembly _assembly;
    /// <summary>
    /// The symbol reader; Dispose sets it to null, and that null is how the lookups detect
    /// disposal.
    /// </summary>
    ISymbolReader _binder;
    #endregion

}
