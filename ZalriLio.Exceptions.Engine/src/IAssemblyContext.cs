/*
 * The set of assemblies a session has loaded, and the resolver every type model asks for other
 * types. Assemblies are read by the loaders in the order they were added (the path loader, then
 * the GAC loader); each loader reports the assemblies a loaded one references through
 * RequiresAssembly, and ResolveReferences loads those until none is left, recording the names no
 * loader could find. A reference to an older framework assembly is served by the newer one
 * loaded (AssemblyForAssembly), as the runtime unifies them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;

internal sealed class IAssemblyContext : ITypeResolver, IAssemblyNameMapper, IDisposable
{
	/// <summary>
	/// The search paths; every change is handed on to the loaders that search paths.
	/// </summary>
	private sealed class SearchPathCollection : Collection<string>
	{
		private readonly IAssemblyContext context;

		public SearchPathCollection(IAssemblyContext context)
		{
			this.context = context;
		}

		protected override void InsertItem(int index, string item)
		{
			base.InsertItem(index, item);
			foreach (IAssemblyLoader loader in this.context.Loaders())
			{
				ISearchPathList paths = loader as ISearchPathList;
				if (paths != null)
				{
					paths.AddSearchPath(item);
				}
			}
		}

		protected override void RemoveItem(int index)
		{
			string item = this[index];
			base.RemoveItem(index);
			foreach (IAssemblyLoader loader in this.context.Loaders())
			{
				ISearchPathList paths = loader as ISearchPathList;
				if (paths != null)
				{
					paths.RemoveSearchPath(item);
				}
			}
		}

		protected override void SetItem(int index, string item)
		{
			this.RemoveItem(index);
			this.InsertItem(index, item);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			foreach (IAssemblyLoader loader in this.context.Loaders())
			{
				ISearchPathList paths = loader as ISearchPathList;
				if (paths != null)
				{
					paths.Clear();
				}
			}
		}
	}

	private readonly object syncRoot = new object();

	private readonly List<IAssemblyLoader> loaders = new List<IAssemblyLoader>();

	private readonly SearchPathCollection searchPaths;

	private readonly Dictionary<string, LoadedAssembly> assemblies = new Dictionary<string, LoadedAssembly>(StringComparer.OrdinalIgnoreCase);

	private readonly List<LoadedAssembly> loadOrder = new List<LoadedAssembly>();

	/// <summary>
	/// Names asked for (a reference, an older version) mapped to the full name of the assembly loaded for them.
	/// </summary>
	private readonly Dictionary<string, string> aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

	private readonly List<string> requiredAssemblies = new List<string>();

	private readonly List<string> missingAssemblies = new List<string>();

	private readonly Dictionary<IType, IType> internedTypes = new Dictionary<IType, IType>();

	private readonly Dictionary<IType, Dictionary<MethodSignature, IMethodReference>> methodsByType = new Dictionary<IType, Dictionary<MethodSignature, IMethodReference>>();

	private readonly TypeSystem typeSystem;

	private IOptions options;

	private bool typesChanged;

	private bool disposed;

	private AssemblyLoadedHandler assemblyLoaded;

	private EventHandler<NewAssemblyEventArgs> loadingAssembly;

	public IAssemblyContext()
	{
		this.searchPaths = new SearchPathCollection(this);
		this.typeSystem = new TypeSystem(this);
	}

	public event AssemblyLoadedHandler AssemblyLoaded
	{
		add
		{
			lock (this.syncRoot)
			{
				this.assemblyLoaded = (AssemblyLoadedHandler)Delegate.Combine(this.assemblyLoaded, value);
			}
		}
		remove
		{
			lock (this.syncRoot)
			{
				this.assemblyLoaded = (AssemblyLoadedHandler)Delegate.Remove(this.assemblyLoaded, value);
			}
		}
	}

	public IOptions Options
	{
		get { return this.options; }
		set { this.options = value; }
	}

	public void AddLoadingHandler(EventHandler<NewAssemblyEventArgs> handler)
	{
		lock (this.syncRoot)
		{
			this.loadingAssembly = (EventHandler<NewAssemblyEventArgs>)Delegate.Combine(this.loadingAssembly, handler);
		}
	}

	public void RemoveLoadingHandler(EventHandler<NewAssemblyEventArgs> handler)
	{
		lock (this.syncRoot)
		{
			this.loadingAssembly = (EventHandler<NewAssemblyEventArgs>)Delegate.Remove(this.loadingAssembly, handler);
		}
	}

	public void AddLoader(IAssemblyLoader loader)
	{
		lock (this.syncRoot)
		{
			if (this.loaders.Contains(loader))
			{
				return;
			}
			loader.SetTypeResolver(this);
			ISearchPathList paths = loader as ISearchPathList;
			if (paths != null)
			{
				foreach (string path in this.searchPaths)
				{
					paths.AddSearchPath(path);
				}
			}
			this.loaders.Add(loader);
		}
	}

	public void RemoveLoader(IAssemblyLoader loader)
	{
		lock (this.syncRoot)
		{
			this.loaders.Remove(loader);
		}
	}

	private IAssemblyLoader[] Loaders()
	{
		lock (this.syncRoot)
		{
			return this.loaders.ToArray();
		}
	}

	public ITypeSystem GetTypeProvider()
	{
		return this.typeSystem;
	}

	public ICollection<string> GetSearchPaths()
	{
		return this.searchPaths;
	}

	public void Dispose()
	{
		lock (this.syncRoot)
		{
			this.disposed = true;
			this.assemblyLoaded = null;
			this.loadingAssembly = null;
			this.assemblies.Clear();
			this.loadOrder.Clear();
			this.internedTypes.Clear();
			this.methodsByType.Clear();
		}
		TypeIdRegistry.ScheduleCleanup(this);
	}

	#region Loading

	/// <summary>
	/// Loads the assembly with this full name (or the one that serves it) through the first loader
	/// that finds it, with the assemblies it references noted for ResolveReferences. Null when no
	/// loader finds it.
	/// </summary>
	public IAssembly LoadAssembly(string fullName)
	{
		if (fullName == null)
		{
			throw new ArgumentNullException("fullName");
		}
		LoadedAssembly existing = this.FindLoaded(fullName);
		if (existing != null)
		{
			return existing;
		}
		foreach (IAssemblyLoader loader in this.Loaders())
		{
			string location = loader.LocateAssembly(fullName);
			if (location == null)
			{
				continue;
			}
			this.OnLoading(fullName, location);
			IEnumerable<ILoadedType> types = loader.LoadAssemblyWithFullName(fullName);
			if (types == null)
			{
				continue;
			}
			string filename = loader.FilenameForAssemblyWithFullName(fullName);
			string loadedName = filename != null ? loader.FullNameForAssembly(filename) : fullName;
			return this.AddAssembly(fullName, loadedName, filename, loader, types);
		}
		return null;
	}

	public IAssembly LoadAssemblyFromFile(string filename)
	{
		if (filename == null)
		{
			throw new ArgumentNullException("filename");
		}
		string path = System.IO.Path.GetFullPath(filename);
		IAssemblyLoader loader = this.Loaders()[0];
		string fullName = loader.FullNameForAssembly(path);
		LoadedAssembly existing = this.FindLoaded(fullName);
		if (existing != null)
		{
			return existing;
		}
		this.OnLoading(fullName, path);
		IEnumerable<ILoadedType> types = loader.LoadTypesFrom(path);
		return this.AddAssembly(fullName, fullName, path, loader, types);
	}

	private void OnLoading(string fullName, string filename)
	{
		EventHandler<NewAssemblyEventArgs> handler = this.loadingAssembly;
		if (handler != null)
		{
			handler(this, new NewAssemblyEventArgs(fullName, filename));
		}
	}

	private IAssembly AddAssembly(string requestedName, string fullName, string filename, IAssemblyLoader loader, IEnumerable<ILoadedType> types)
	{
		LoadedAssembly assembly;
		AssemblyLoadedHandler handler;
		lock (this.syncRoot)
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException("IAssemblyContext");
			}
			if (this.assemblies.TryGetValue(fullName, out assembly))
			{
				this.aliases[requestedName] = fullName;
				return assembly;
			}
			assembly = new LoadedAssembly(fullName, filename, loader.FlagsForAssemblyWithFullName(fullName) | AssemblyFlags.Loaded, loader, types);
			this.assemblies[fullName] = assembly;
			this.loadOrder.Add(assembly);
			if (!string.Equals(requestedName, fullName, StringComparison.OrdinalIgnoreCase))
			{
				this.aliases[requestedName] = fullName;
			}
			this.missingAssemblies.RemoveAll(delegate(string name) { return this.FindLoadedLocked(name) != null; });
			this.methodsByType.Clear();
			this.typesChanged = true;
			handler = this.assemblyLoaded;
		}
		this.typeSystem.Invalidate();
		if (handler != null)
		{
			handler(this, assembly);
		}
		return assembly;
	}

	/// <summary>
	/// Loads every assembly the loaded ones reference, and those they reference in turn. Names no
	/// loader finds are kept in GetMissingAssemblies; unless the options allow missing
	/// dependencies, they are reported with MissingDependenciesException.
	/// </summary>
	public void ResolveReferences()
	{
		List<string> notFound = new List<string>();
		while (true)
		{
			string next = null;
			lock (this.syncRoot)
			{
				while (this.requiredAssemblies.Count > 0 && next == null)
				{
					string candidate = this.requiredAssemblies[0];
					this.requiredAssemblies.RemoveAt(0);
					if (this.FindLoadedLocked(candidate) == null && !notFound.Contains(candidate))
					{
						next = candidate;
					}
				}
			}
			if (next == null)
			{
				break;
			}
			if (this.LoadAssembly(next) == null)
			{
				notFound.Add(next);
			}
		}
		List<string> missing = new List<string>();
		lock (this.syncRoot)
		{
			foreach (string name in notFound)
			{
				if (this.FindLoadedLocked(name) == null)
				{
					missing.Add(name);
					if (!this.missingAssemblies.Contains(name))
					{
						this.missingAssemblies.Add(name);
					}
				}
			}
		}
		if (missing.Count > 0 && (this.options == null || !this.options.AllowMissingDependencies))
		{
			throw new MissingDependenciesException(missing);
		}
	}

	public IEnumerable<string> GetMissingAssemblies()
	{
		lock (this.syncRoot)
		{
			return new List<string>(this.missingAssemblies);
		}
	}

	/// <summary>
	/// Tells the type system about the assemblies loaded since the last call (TypesChanged).
	/// </summary>
	public void UpdateCache()
	{
		bool changed;
		lock (this.syncRoot)
		{
			changed = this.typesChanged;
			this.typesChanged = false;
		}
		if (changed)
		{
			this.typeSystem.OnTypesChanged();
		}
	}

	#endregion

	#region Loaded assemblies

	private static string SimpleName(string fullName)
	{
		int comma = fullName.IndexOf(',');
		return (comma < 0 ? fullName : fullName.Substring(0, comma)).Trim();
	}

	private static string PublicKeyToken(AssemblyName name)
	{
		byte[] token = name.GetPublicKeyToken();
		if (token == null || token.Length == 0)
		{
			return null;
		}
		return BitConverter.ToString(token).Replace("-", "").ToLowerInvariant();
	}

	private static AssemblyName ParseName(string fullName)
	{
		try
		{
			return new AssemblyName(fullName);
		}
		catch (Exception)
		{
			return null;
		}
	}

	private LoadedAssembly FindLoaded(string name)
	{
		lock (this.syncRoot)
		{
			return this.FindLoadedLocked(name);
		}
	}

	/// <summary>
	/// The loaded assembly for a full name: the same name, the one loaded for it before, or a
	/// loaded assembly of the same simple name and public key token and no older version (the
	/// runtime's unification of framework versions). A simple name alone matches by name.
	/// </summary>
	private LoadedAssembly FindLoadedLocked(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		LoadedAssembly assembly;
		if (this.assemblies.TryGetValue(name, out assembly))
		{
			return assembly;
		}
		string alias;
		if (this.aliases.TryGetValue(name, out alias) && this.assemblies.TryGetValue(alias, out assembly))
		{
			return assembly;
		}
		string simpleName = SimpleName(name);
		AssemblyName wanted = name.IndexOf(',') < 0 ? null : ParseName(name);
		foreach (LoadedAssembly candidate in this.loadOrder)
		{
			if (!string.Equals(SimpleName(candidate.FullName), simpleName, StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}
			if (wanted == null)
			{
				return candidate;
			}
			AssemblyName found = ParseName(candidate.FullName);
			string wantedToken = PublicKeyToken(wanted);
			if (found == null || wantedToken == null)
			{
				continue;
			}
			if (wantedToken == PublicKeyToken(found) && (wanted.Version == null || found.Version == null || found.Version >= wanted.Version))
			{
				return candidate;
			}
		}
		return null;
	}

	public ICollection<IAssembly> GetLoadedAssemblies()
	{
		lock (this.syncRoot)
		{
			return new List<IAssembly>(this.loadOrder.ToArray());
		}
	}

	public IAssembly GetAssembly(string assemblyName)
	{
		LoadedAssembly assembly = this.FindLoaded(assemblyName);
		if (assembly == null)
		{
			throw new AssemblyNotLoadedException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.AssemblyNotLoaded(), assemblyName));
		}
		return assembly;
	}

	public bool IsAssemblyLoaded(string assemblyName)
	{
		return this.FindLoaded(assemblyName) != null;
	}

	/// <summary>
	/// Where the assembly with this full name would be loaded from, asking each loader in turn.
	/// </summary>
	public string LocateAssembly(string fullName)
	{
		LoadedAssembly loaded = this.FindLoaded(fullName);
		if (loaded != null && loaded.FileName != null)
		{
			return loaded.FileName;
		}
		foreach (IAssemblyLoader loader in this.Loaders())
		{
			string path = loader.LocateAssembly(fullName);
			if (path != null)
			{
				return path;
			}
		}
		return null;
	}

	public string GetAssemblyPath(string assemblyName)
	{
		LoadedAssembly assembly = this.FindLoaded(assemblyName);
		return assembly == null ? null : assembly.FileName;
	}

	/// <summary>
	/// The file of a loaded assembly, or null; the debug information opens it and its symbol reader
	/// decides whether it has symbols (embedded, or a .pdb or .dll.mdb beside it).
	/// </summary>
	public string FindSymbolFile(string assemblyName)
	{
		LoadedAssembly assembly = this.FindLoaded(assemblyName);
		if (assembly == null || assembly.FileName == null)
		{
			return null;
		}
		return assembly.FileName;
	}

	#endregion

	#region ITypeResolver

	public IType TypeWithName(string fullName)
	{
		return this.TypeWithName(fullName, null);
	}

	/// <summary>
	/// A loaded type by its full name (nested types as Outer/Inner or Outer+Inner), looked for in
	/// the named assembly first and then in every loaded assembly (a facade forwards its types).
	/// Null when no loaded assembly holds it.
	/// </summary>
	public IType TypeWithName(string fullName, string assemblyName)
	{
		if (fullName == null)
		{
			return null;
		}
		IType type = this.FindType(fullName, assemblyName);
		if (type == null && fullName.IndexOf('+') >= 0)
		{
			type = this.FindType(fullName.Replace('+', '/'), assemblyName);
		}
		if (type == null)
		{
			type = this.ConstructedType(fullName, assemblyName);
		}
		return type;
	}

	private IType FindType(string fullName, string assemblyName)
	{
		lock (this.syncRoot)
		{
			ILoadedType type;
			LoadedAssembly assembly = this.FindLoadedLocked(assemblyName);
			if (assembly != null && assembly.TryGetType(fullName, out type))
			{
				return type;
			}
			foreach (LoadedAssembly candidate in this.loadOrder)
			{
				if (candidate.TryGetType(fullName, out type))
				{
					return type;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// An array (Name[]) or generic instance (Name`n&lt;A,B&gt;) named as the type models name them,
	/// as the signature cache stores them.
	/// </summary>
	private IType ConstructedType(string fullName, string assemblyName)
	{
		if (fullName.EndsWith("[]", StringComparison.Ordinal))
		{
			IType element = this.TypeWithName(fullName.Substring(0, fullName.Length - 2), assemblyName);
			IType systemArray = this.TypeWithName("System.Array", this.CoreAssembly);
			if (element == null || systemArray == null)
			{
				return null;
			}
			return new ArrayElementType(element, systemArray, 1, this.ValueType(TypeCategory.Int32), this.GenericIListType as IGenericType<IType>, this);
		}
		int open = fullName.IndexOf('<');
		if (open <= 0 || !fullName.EndsWith(">", StringComparison.Ordinal))
		{
			return null;
		}
		IGenericType<IType> generic = this.TypeWithName(fullName.Substring(0, open), assemblyName) as IGenericType<IType>;
		if (generic == null)
		{
			return null;
		}
		List<IType> arguments = new List<IType>();
		int depth = 0;
		int start = open + 1;
		for (int i = start; i < fullName.Length - 1; i++)
		{
			char c = fullName[i];
			if (c == '<')
			{
				depth++;
			}
			else if (c == '>')
			{
				depth--;
			}
			else if (c == ',' && depth == 0)
			{
				arguments.Add(this.TypeWithName(fullName.Substring(start, i - start), assemblyName));
				start = i + 1;
			}
		}
		arguments.Add(this.TypeWithName(fullName.Substring(start, fullName.Length - 1 - start), assemblyName));
		if (arguments.Contains(null) || arguments.Count != generic.NumberOfTypeParameters)
		{
			return null;
		}
		return generic.InstanceWithTypeParameters(arguments);
	}

	public IType GenericIListType
	{
		get { return this.TypeWithName("System.Collections.Generic.IList`1", this.CoreAssembly); }
	}

	/// <summary>
	/// The full name of the loaded assembly that serves a reference, e.g. the loaded mscorlib
	/// 4.0.0.0 for a reference to mscorlib 2.0.0.0; the name itself when none does.
	/// </summary>
	public string AssemblyForAssembly(string assembly)
	{
		LoadedAssembly loaded = this.FindLoaded(assembly);
		return loaded == null ? assembly : loaded.FullName;
	}

	public IType Intern(IType type)
	{
		if (type == null)
		{
			return null;
		}
		lock (this.syncRoot)
		{
			IType existing;
			if (this.internedTypes.TryGetValue(type, out existing))
			{
				return existing;
			}
			this.internedTypes[type] = type;
			return type;
		}
	}

	public IMethodReference MethodWithSignatureInType(IType type, MethodSignature signature)
	{
		if (type == null || signature == null)
		{
			return null;
		}
		Dictionary<MethodSignature, IMethodReference> methods;
		lock (this.syncRoot)
		{
			this.methodsByType.TryGetValue(type, out methods);
		}
		if (methods == null)
		{
			methods = new Dictionary<MethodSignature, IMethodReference>();
			IEnumerable<IMethodReference> typeMethods = type.Methods;
			if (typeMethods != null)
			{
				foreach (IMethodReference method in typeMethods)
				{
					MethodSignature methodSignature = new MethodSignature(method);
					if (!methods.ContainsKey(methodSignature))
					{
						methods[methodSignature] = method;
					}
				}
			}
			lock (this.syncRoot)
			{
				this.methodsByType[type] = methods;
			}
		}
		IMethodReference result;
		methods.TryGetValue(signature, out result);
		return result;
	}

	/// <summary>
	/// Called by the loaders for each assembly a loaded one references: true when it is loaded,
	/// else it is noted for ResolveReferences.
	/// </summary>
	public bool RequiresAssembly(string assemblyName)
	{
		lock (this.syncRoot)
		{
			if (this.FindLoadedLocked(assemblyName) != null)
			{
				return true;
			}
			if (!this.requiredAssemblies.Contains(assemblyName))
			{
				this.requiredAssemblies.Add(assemblyName);
			}
			return false;
		}
	}

	/// <summary>
	/// The full name of the loaded core library (mscorlib), or the running one's when none is loaded.
	/// </summary>
	public string CoreAssembly
	{
		get
		{
			LoadedAssembly core = this.FindLoaded("mscorlib");
			return core != null ? core.FullName : typeof(object).Assembly.FullName;
		}
	}

	public string PdbFilenameForAssemblyName(string assemblyName)
	{
		LoadedAssembly assembly = this.FindLoaded(assemblyName);
		if (assembly == null)
		{
			return null;
		}
		return assembly.Loader.PdbFileForAssemblyWithFullName(assembly.FullName);
	}

	public IType ValueType(TypeCategory category)
	{
		string name;
		switch (category)
		{
			case TypeCategory.Int32:
				name = "System.Int32";
				break;
			case TypeCategory.UInt32:
				name = "System.UInt32";
				break;
			case TypeCategory.Int64:
				name = "System.Int64";
				break;
			case TypeCategory.UInt64:
				name = "System.UInt64";
				break;
			case TypeCategory.Single:
				name = "System.Single";
				break;
			case TypeCategory.Float:
				name = "System.Double";
				break;
			case TypeCategory.TypedReference:
				name = "System.TypedReference";
				break;
			case TypeCategory.NativeInt:
				name = "System.IntPtr";
				break;
			case TypeCategory.NativeUInt:
				name = "System.UIntPtr";
				break;
			case TypeCategory.ObjectReference:
				name = "System.Object";
				break;
			default:
				throw new ArgumentOutOfRangeException("category");
		}
		return this.TypeWithName(name, this.CoreAssembly);
	}

	#endregion

	internal IEnumerable<ILoadedType> AllTypes()
	{
		List<ILoadedType> types = new List<ILoadedType>();
		lock (this.syncRoot)
		{
			foreach (LoadedAssembly assembly in this.loadOrder)
			{
				types.AddRange(assembly.Types);
			}
		}
		return types;
	}
}
