/*
 * The program's own symbol binder, in place of the Windows COM one (ISymWrapper's SymBinder over
 * the unmanaged symbol reader, which Mono lacks): it reads an assembly's symbols with Mono.Cecil
 * (portable PDB, embedded PDB or Windows PDB beside the assembly) and answers through the
 * System.Diagnostics.SymbolStore interfaces DebugInformation uses: a method's sequence points and
 * their documents. The metadata importer is not needed and is ignored. Hidden sequence points
 * (compiler-generated code) are left out. Members DebugInformation does not use are not supported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.SymbolStore;
using System.IO;
using Mono.Cecil;
using Mono.Cecil.Cil;
using ISymbolReader = System.Diagnostics.SymbolStore.ISymbolReader;

/// <summary>
/// Each reader this binder returns owns the module it was given, and keeps one document wrapper per
/// Cecil document for every method it hands out.
/// </summary>
internal sealed class SymBinder : ISymbolBinder1
{
	/// <summary>
	/// A reader over the symbols of the assembly file, or null when it has none.
	/// </summary>
	public ISymbolReader GetReader(IntPtr importer, string filename, string searchPath)
	{
		// Deferred reading loads metadata only as members are touched, and InMemory reads the file
		// into memory rather than reading from the file on disk.
		ReaderParameters parameters = new ReaderParameters(ReadingMode.Deferred);
		parameters.InMemory = true;
		parameters.ReadSymbols = true;
		// The false argument stops reading from throwing when no symbol file is found, so an
		// assembly without symbols reaches the HasSymbols check below.
		parameters.SymbolReaderProvider = new DefaultSymbolReaderProvider(false);
		ModuleDefinition module = ModuleDefinition.ReadModule(filename, parameters);
		// The module is disposed here because no reader will own it. Otherwise the reader takes
		// the open module and keeps it for its lifetime.
		if (!module.HasSymbols)
		{
			module.Dispose();
			return null;
		}
		return new CecilSymbolReader(module);
	}

	private sealed class CecilSymbolReader : ISymbolReader
	{
		private readonly ModuleDefinition module;

		/// <summary>
		/// Keyed by the Cecil document, so that repeated lookups of one document give one wrapper
		/// object.
		/// </summary>
		private readonly Dictionary<Document, ISymbolDocument> documents = new Dictionary<Document, ISymbolDocument>();

		public CecilSymbolReader(ModuleDefinition module)
		{
			this.module = module;
		}

		/// <summary>
		/// Creates the wrapper on first request and returns the cached one afterwards, so document
		/// identity holds across methods and GetDocuments.
		/// </summary>
		internal ISymbolDocument DocumentFor(Document document)
		{
			ISymbolDocument symbolDocument;
			if (!this.documents.TryGetValue(document, out symbolDocument))
			{
				symbolDocument = new CecilSymbolDocument(document);
				this.documents[document] = symbolDocument;
			}
			return symbolDocument;
		}

		public ISymbolMethod GetMethod(SymbolToken method)
		{
			// The token is looked up in this module. A token of another kind casts to null, and a
			// method without a body is also answered with null.
			MethodDefinition definition = this.module.LookupToken(method.GetToken()) as MethodDefinition;
			if (definition == null || !definition.HasBody)
			{
				return null;
			}
			// Only visible points are kept, so SequencePointCount and the arrays of
			// GetSequencePoints index the same filtered list.
			List<SequencePoint> points = new List<SequencePoint>();
			foreach (SequencePoint point in definition.DebugInformation.SequencePoints)
			{
				if (!point.IsHidden)
				{
					points.Add(point);
				}
			}
			// The reader is passed on so each point's document maps to the reader's shared
			// wrapper.
			return new CecilSymbolMethod(this, method, points);
		}

		/// <summary>
		/// The version argument is ignored and the method is answered as in the overload above.
		/// </summary>
		public ISymbolMethod GetMethod(SymbolToken method, int version)
		{
			return this.GetMethod(method);
		}

		public ISymbolDocument[] GetDocuments()
		{
			// Walks every body of every type in the module and collects each distinct document
			// once, in first-seen order. Unlike GetMethod, hidden points are counted here too.
			List<ISymbolDocument> all = new List<ISymbolDocument>();
			foreach (TypeDefinition type in this.module.GetTypes())
			{
				foreach (MethodDefinition method in type.Methods)
				{
					if (!method.HasBody)
					{
						continue;
					}
					foreach (SequencePoint point in method.DebugInformation.SequencePoints)
					{
						ISymbolDocument document = this.DocumentFor(point.Document);
						// Contains finds duplicates because DocumentFor returns the same wrapper
						// for the same document.
						if (!all.Contains(document))
						{
							all.Add(document);
						}
					}
				}
			}
			return all.ToArray();
		}

		public SymbolToken UserEntryPoint
		{
			get
			{
				MethodDefinition entryPoint = this.module.EntryPoint;
				// A module without an entry point reports the zero token.
				return new SymbolToken(entryPoint == null ? 0 : entryPoint.MetadataToken.ToInt32());
			}
		}

		public ISymbolDocument GetDocument(string url, Guid language, Guid languageVendor, Guid documentType)
		{
			// Rebuilds the document list on every call and matches the URL without regard to case.
			// Language, vendor and document type are not compared, and url must be given in the
			// form URL produces.
			foreach (ISymbolDocument document in this.GetDocuments())
			{
				if (string.Equals(document.URL, url, StringComparison.OrdinalIgnoreCase))
				{
					return document;
				}
			}
			return null;
		}

		public ISymbolVariable[] GetVariables(SymbolToken parent)
		{
			throw new NotSupportedException();
		}

		public ISymbolVariable[] GetGlobalVariables()
		{
			throw new NotSupportedException();
		}

		public ISymbolMethod GetMethodFromDocumentPosition(ISymbolDocument document, int line, int column)
		{
			throw new NotSupportedException();
		}

		public byte[] GetSymAttribute(SymbolToken parent, string name)
		{
			throw new NotSupportedException();
		}

		public ISymbolNamespace[] GetNamespaces()
		{
			throw new NotSupportedException();
		}
	}

	private sealed class CecilSymbolMethod : ISymbolMethod
	{
		private readonly CecilSymbolReader reader;

		private readonly SymbolToken token;

		private readonly List<SequencePoint> points;

		public CecilSymbolMethod(CecilSymbolReader reader, SymbolToken token, List<SequencePoint> points)
		{
			this.reader = reader;
			this.token = token;
			this.points = points;
		}

		public SymbolToken Token
		{
			get { return this.token; }
		}

		public int SequencePointCount
		{
			get { return this.points.Count; }
		}

		/// <summary>
		/// Fills the arrays in parallel, one entry per sequence point in IL offset order; a null
		/// array is skipped.
		/// </summary>
		public void GetSequencePoints(int[] offsets, ISymbolDocument[] documents, int[] lines, int[] columns, int[] endLines, int[] endColumns)
		{
			// Each array is filled only up to its own length. A shorter array gets just the first
			// points, and a longer one keeps its extra entries untouched.
			for (int i = 0; i < this.points.Count; i++)
			{
				SequencePoint point = this.points[i];
				if (offsets != null && i < offsets.Length)
				{
					offsets[i] = point.Offset;
				}
				if (documents != null && i < documents.Length)
				{
					documents[i] = this.reader.DocumentFor(point.Document);
				}
				if (lines != null && i < lines.Length)
				{
					lines[i] = point.StartLine;
				}
				if (columns != null && i < columns.Length)
				{
					columns[i] = point.StartColumn;
				}
				if (endLines != null && i < endLines.Length)
				{
					endLines[i] = point.EndLine;
				}
				if (endColumns != null && i < endColumns.Length)
				{
					endColumns[i] = point.EndColumn;
				}
			}
		}

		/// <summary>
		/// Reports the span from the first point's start to the last point's end, so docs, lines
		/// and columns each need at least two entries. With no visible points it returns false and
		/// leaves the arrays as they were.
		/// </summary>
		public bool GetSourceStartEnd(ISymbolDocument[] docs, int[] lines, int[] columns)
		{
			if (this.points.Count == 0)
			{
				return false;
			}
			SequencePoint first = this.points[0];
			SequencePoint last = this.points[this.points.Count - 1];
			docs[0] = this.reader.DocumentFor(first.Document);
			docs[1] = this.reader.DocumentFor(last.Document);
			lines[0] = first.StartLine;
			lines[1] = last.EndLine;
			columns[0] = first.StartColumn;
			columns[1] = last.EndColumn;
			return true;
		}

		/// <summary>
		/// Returns the offset of the first point, in list order, whose line range covers line in
		/// the given document. Column is not consulted, and -1 means no point covers the line.
		/// </summary>
		public int GetOffset(ISymbolDocument document, int line, int column)
		{
			foreach (SequencePoint point in this.points)
			{
				// The document is compared by reference, so only a wrapper obtained from this
				// reader can match.
				if (point.StartLine <= line && line <= point.EndLine && this.reader.DocumentFor(point.Document) == document)
				{
					return point.Offset;
				}
			}
			return -1;
		}

		public ISymbolScope RootScope
		{
			get { throw new NotSupportedException(); }
		}

		public ISymbolScope GetScope(int offset)
		{
			throw new NotSupportedException();
		}

		public int[] GetRanges(ISymbolDocument document, int line, int column)
		{
			throw new NotSupportedException();
		}

		public ISymbolVariable[] GetParameters()
		{
			throw new NotSupportedException();
		}

		public ISymbolNamespace GetNamespace()
		{
			throw new NotSupportedException();
		}
	}

	private sealed class CecilSymbolDocument : ISymbolDocument
	{
		private readonly Document document;

		public CecilSymbolDocument(Document document)
		{
			this.document = document;
		}

		/// <summary>
		/// The document's path as a file URI (a rooted path stays as it is written in the symbols).
		/// </summary>
		public string URL
		{
			get
			{
				string url = this.document.Url;
				// Only a rooted path that starts with '/' is turned into an absolute URI. A
				// drive-letter path such as C:\src\a.cs, or a relative path, is returned as
				// written.
				if (Path.IsPathRooted(url) && url.StartsWith("/", StringComparison.Ordinal))
				{
					return new Uri(url).AbsoluteUri;
				}
				return url;
			}
		}

		public Guid DocumentType
		{
			get { return this.document.TypeGuid; }
		}

		public Guid Language
		{
			get { return this.document.LanguageGuid; }
		}

		public Guid LanguageVendor
		{
			get { return this.document.LanguageVendorGuid; }
		}

		public Guid CheckSumAlgorithmId
		{
			get { return this.document.HashAlgorithmGuid; }
		}

		public byte[] GetCheckSum()
		{
			return this.document.Hash;
		}

		public int FindClosestLine(int line)
		{
			throw new NotSupportedException();
		}

		public bool HasEmbeddedSource
		{
			// An empty embedded source counts as none. SourceLength gives its length in bytes,
			// zero when it is absent.
			get { return this.document.EmbeddedSource != null && this.document.EmbeddedSource.Length > 0; }
		}

		public int SourceLength
		{
			get { return this.document.EmbeddedSource == null ? 0 : this.document.EmbeddedSource.Length; }
		}

		public byte[] GetSourceRange(int startLine, int startColumn, int endLine, int endColumn)
		{
			throw new NotSupportedException();
		}
	}
}
