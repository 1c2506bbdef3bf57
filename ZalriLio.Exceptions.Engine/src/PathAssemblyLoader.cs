/*
 * Reads assemblies with Mono.Cecil from files: a file named directly, or one found by full name in
 * the search paths (Name.dll or Name.exe whose own name matches). Each type definition, nested
 * ones included, becomes a CecilClass (an OpenGenericClass when it has type parameters), and each
 * assembly the module references is reported to the resolver (RequiresAssembly).
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Cecil;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// Keeps a lock-guarded list of search directories and two caches linking file paths and assembly
/// full names. LocateAssembly checks the name cache first and then probes the directories;
/// LoadAssemblyWithFullName loads the file it finds and records it, so later lookups of that name
/// skip the directory scan.
/// </summary>
internal sealed class PathAssemblyLoader : IAssemblyLoader, ISearchPathList
{
	/// <summary>
	/// Public key tokens of the framework's own assemblies, whose newer versions serve references
	/// to older ones.
	/// </summary>
	private static readonly string[] frameworkTokens = new string[] { "b77a5c561934e089", "b03f5f7f11d50a3a", "31bf3856ad364e35", "cc7b13ffcd2ddd51", "7cec85d7bea7798e", "0738eb9f132ed756" };

	/// <summary>
	/// Guards searchPaths and both dictionaries. Files are read outside the lock, so two threads
	/// may read the same file, and the last write to a cache entry wins.
	/// </summary>
	private readonly object syncRoot = new object();

	private readonly List<string> searchPaths = new List<string>();

	/// <summary>
	/// Full names of the files read so far, by path, and the paths of the assemblies loaded, by full name.
	/// </summary>
	private readonly Dictionary<string, string> namesByPath = new Dictionary<string, string>(StringComparer.Ordinal);

	/// <summary>
	/// Full names are compared ignoring case, while namesByPath compares paths exactly.
	/// </summary>
	private readonly Dictionary<string, string> pathsByName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

	private ITypeResolver resolver;

	public void SetTypeResolver(ITypeResolver resolver)
	{
		this.resolver = resolver;
	}

	#region ISearchPathList

	public void AddSearchPath(string path)
	{
		lock (this.syncRoot)
		{
			if (!string.IsNullOrEmpty(path) && !this.searchPaths.Contains(path))
			{
				this.searchPaths.Add(path);
			}
		}
	}

	public void RemoveSearchPath(string path)
	{
		lock (this.syncRoot)
		{
			this.searchPaths.Remove(path);
		}
	}

	public void Clear()
	{
		lock (this.syncRoot)
		{
			this.searchPaths.Clear();
		}
	}

	#endregion

	private static ReaderParameters Parameters()
	{
		// With InMemory set, the file's bytes are read up front, so the file is not held open
		// while deferred reading fetches types later. Symbols are skipped; the PDB is found by
		// file name in PdbFileForAssemblyWithFullName.
		ReaderParameters parameters = new ReaderParameters(ReadingMode.Deferred);
		parameters.InMemory = true;
		parameters.ReadSymbols = false;
		return parameters;
	}

	public IEnumerable<ILoadedType> LoadTypesFrom(string filename)
	{
		ModuleDefinition module = ModuleDefinition.ReadModule(filename, Parameters());
		string path = Path.GetFullPath(filename);
		lock (this.syncRoot)
		{
			// Only a load by file name fills both maps. The byte[] overload records nothing, so
			// its assembly is not found later by FilenameForAssemblyWithFullName.
			this.namesByPath[path] = module.Assembly.Name.FullName;
			this.pathsByName[module.Assembly.Name.FullName] = path;
		}
		return this.TypesOf(module);
	}

	public IEnumerable<ILoadedType> LoadTypesFrom(byte[] assembly)
	{
		ModuleDefinition module = ModuleDefinition.ReadModule(new MemoryStream(assembly), Parameters());
		return this.TypesOf(module);
	}

	private List<ILoadedType> TypesOf(ModuleDefinition module)
	{
		// Interning lets every class built from this assembly, across repeated loads, share one
		// string instance.
		string assemblyName = string.Intern(module.Assembly.Name.FullName);
		// References are reported only when a resolver is set. Without one, nothing is reported
		// and the classes get a null resolver.
		if (this.resolver != null)
		{
			foreach (AssemblyNameReference reference in module.AssemblyReferences)
			{
				this.resolver.RequiresAssembly(reference.FullName);
			}
		}
		List<ILoadedType> types = new List<ILoadedType>();
		// Every module of the assembly is walked, not just the one read, and GetTypes yields
		// nested types too.
		foreach (ModuleDefinition assemblyModule in module.Assembly.Modules)
		{
			foreach (TypeDefinition definition in assemblyModule.GetTypes())
			{
				// A definition with any generic parameters, such as List`1, becomes an
				// OpenGenericClass; every other definition becomes a CecilClass.
				if (definition.HasGenericParameters)
				{
					types.Add(new OpenGenericClass(definition, this.resolver, assemblyName));
				}
				else
				{
					types.Add(new CecilClass(definition, this.resolver, assemblyName));
				}
			}
		}
		return types;
	}

	public string FullNameForAssembly(string filename)
	{
		string path = Path.GetFullPath(filename);
		lock (this.syncRoot)
		{
			string known;
			// The path is made absolute before the lookup, so relative and absolute spellings of
			// one file share a cache entry.
			if (this.namesByPath.TryGetValue(path, out known))
			{
				return known;
			}
		}
		string fullName;
		// Unlike in LoadTypesFrom, the module is disposed here because only its name is needed.
		// Only namesByPath is updated, so the file does not yet count as loaded for
		// FlagsForAssemblyWithFullName.
		using (ModuleDefinition module = ModuleDefinition.ReadModule(path, Parameters()))
		{
			fullName = module.Assembly.Name.FullName;
		}
		lock (this.syncRoot)
		{
			this.namesByPath[path] = fullName;
		}
		return fullName;
	}

	public string FullNameForAssembly(byte[] assembly)
	{
		using (ModuleDefinition module = ModuleDefinition.ReadModule(new MemoryStream(assembly), Parameters()))
		{
			return module.Assembly.Name.FullName;
		}
	}

	public IEnumerable<ILoadedType> LoadAssemblyWithFullName(string assemblyName)
	{
		string path = this.LocateAssembly(assemblyName);
		if (path == null)
		{
			return null;
		}
		IEnumerable<ILoadedType> types = this.LoadTypesFrom(path);
		lock (this.syncRoot)
		{
			// The path is also stored under the requested name, which can differ from the file's
			// own full name, for example when a newer framework file serves an older version. The
			// next LocateAssembly for that name then returns from the cache.
			this.pathsByName[assemblyName] = path;
		}
		return types;
	}

	public string PdbFileForAssemblyWithFullName(string assemblyName)
	{
		string path = this.FilenameForAssemblyWithFullName(assemblyName);
		if (path == null)
		{
			return null;
		}
		// For C:\lib\A.dll this gives C:\lib\A.pdb; the result is null when no such file sits
		// beside the assembly.
		string pdb = Path.ChangeExtension(path, ".pdb");
		return File.Exists(pdb) ? pdb : null;
	}

	public string FilenameForAssemblyWithFullName(string assemblyName)
	{
		lock (this.syncRoot)
		{
			string path;
			return this.pathsByName.TryGetValue(assemblyName, out path) ? path : null;
		}
	}

	/// <summary>
	/// A file in the search paths whose assembly serves the name: the same simple name and, for a
	/// strong name, the same public key token and version (a framework assembly of a newer version
	/// serves an older one).
	/// </summary>
	public string LocateAssembly(string assemblyName)
	{
		string known = this.FilenameForAssemblyWithFullName(assemblyName);
		if (known != null)
		{
			return known;
		}
		AssemblyNameReference wanted;
		try
		{
			// A name that cannot be parsed yields null rather than an exception.
			wanted = AssemblyNameReference.Parse(assemblyName);
		}
		catch (ArgumentException)
		{
			return null;
		}
		string[] paths;
		lock (this.syncRoot)
		{
			paths = this.searchPaths.ToArray();
		}
		foreach (string directory in paths)
		{
			// Directories are tried in the order they were added, with .dll before .exe in each,
			// and the first file that serves the name wins.
			foreach (string extension in new string[] { ".dll", ".exe" })
			{
				string candidate = Path.Combine(directory, wanted.Name + extension);
				if (!File.Exists(candidate))
				{
					continue;
				}
				// A file that is not a valid assembly, or cannot be read, is skipped and the
				// search goes on.
				try
				{
					if (Serves(AssemblyNameReference.Parse(this.FullNameForAssembly(candidate)), wanted))
					{
						return Path.GetFullPath(candidate);
					}
				}
				catch (BadImageFormatException)
				{
				}
				catch (IOException)
				{
				}
			}
		}
		return null;
	}

	internal static bool IsFrameworkToken(byte[] token)
	{
		if (token == null || token.Length == 0)
		{
			return false;
		}
		// Token bytes are turned into lowercase hex without dashes, the form the table uses.
		string text = BitConverter.ToString(token).Replace("-", "").ToLowerInvariant();
		return Array.IndexOf(frameworkTokens, text) >= 0;
	}

	internal static bool Serves(AssemblyNameReference found, AssemblyNameReference wanted)
	{
		if (!string.Equals(found.Name, wanted.Name, StringComparison.OrdinalIgnoreCase))
		{
			return false;
		}
		byte[] wantedToken = wanted.PublicKeyToken;
		// A wanted name without a token is served by any file with the same simple name, whatever
		// its version or token.
		if (wantedToken == null || wantedToken.Length == 0)
		{
			return true;
		}
		byte[] foundToken = found.PublicKeyToken;
		if (foundToken == null || BitConverter.ToString(foundToken) != BitConverter.ToString(wantedToken))
		{
			return false;
		}
		if (wanted.Version == null || wanted.Version.Equals(new Version(0, 0, 0, 0)) || found.Version.Equals(wanted.Version))
		{
			return true;
		}
		return IsFrameworkToken(wantedToken) && found.Version > wanted.Version;
	}

	public AssemblyFlags FlagsForAssemblyWithFullName(string assemblyName)
	{
		string path = this.FilenameForAssemblyWithFullName(assemblyName);
		if (path == null)
		{
			return AssemblyFlags.NotLoaded;
		}
		// Only names recorded in pathsByName count as loaded. Framework is added when the file
		// lies in a framework directory.
		return NetFrameworkPaths.IsInFrameworkDirectory(path) ? AssemblyFlags.Loaded | AssemblyFlags.Framework : AssemblyFlags.Loaded;
	}
}
