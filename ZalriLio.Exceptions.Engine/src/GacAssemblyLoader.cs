/*
 * Finds assemblies by full name in the Global Assembly Cache through Mono.Cecil's assembly
 * resolver (the GAC and framework folders of the running runtime, on Windows and under Mono) and
 * reads the file found with the path loader it wraps. A framework assembly of an older version
 * is served by the version the running framework has.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Cecil;
using ZalriLio.Exceptions.Engine;

internal sealed class GacAssemblyLoader : IAssemblyLoader
{
	private readonly PathAssemblyLoader inner;

	private readonly object syncRoot = new object();

	private readonly Dictionary<string, string> pathsByName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

	public GacAssemblyLoader(PathAssemblyLoader inner)
	{
		this.inner = inner;
	}

	public void SetTypeResolver(ITypeResolver resolver)
	{
		this.inner.SetTypeResolver(resolver);
	}

	public IEnumerable<ILoadedType> LoadTypesFrom(string filename)
	{
		return this.inner.LoadTypesFrom(filename);
	}

	public IEnumerable<ILoadedType> LoadTypesFrom(byte[] assembly)
	{
		return this.inner.LoadTypesFrom(assembly);
	}

	public string FullNameForAssembly(string filename)
	{
		return this.inner.FullNameForAssembly(filename);
	}

	public string FullNameForAssembly(byte[] assembly)
	{
		return this.inner.FullNameForAssembly(assembly);
	}

	public IEnumerable<ILoadedType> LoadAssemblyWithFullName(string assemblyName)
	{
		string path = this.LocateAssembly(assemblyName);
		if (path == null)
		{
			return null;
		}
		IEnumerable<ILoadedType> types = this.inner.LoadTypesFrom(path);
		lock (this.syncRoot)
		{
			this.pathsByName[this.inner.FullNameForAssembly(path)] = path;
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

	private static string Resolve(AssemblyNameReference name)
	{
		using (DefaultAssemblyResolver resolver = new DefaultAssemblyResolver())
		{
			// Only the GAC and the framework: the resolver's own folders ("." and "bin") are not searched.
			foreach (string directory in resolver.GetSearchDirectories())
			{
				resolver.RemoveSearchDirectory(directory);
			}
			try
			{
				AssemblyDefinition definition = resolver.Resolve(name);
				return definition == null ? null : definition.MainModule.FileName;
			}
			catch (AssemblyResolutionException)
			{
				return null;
			}
		}
	}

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
			wanted = AssemblyNameReference.Parse(assemblyName);
		}
		catch (ArgumentException)
		{
			return null;
		}
		if (wanted.PublicKeyToken == null || wanted.PublicKeyToken.Length == 0)
		{
			// Only strong-named assemblies are in the GAC.
			return null;
		}
		// An older framework version is served by the running one, as the runtime unifies them
		// (otherwise the resolver may fall back on reference assemblies without code).
		Version running = typeof(object).Assembly.GetName().Version;
		if (PathAssemblyLoader.IsFrameworkToken(wanted.PublicKeyToken) && wanted.Version != null && wanted.Version < running)
		{
			wanted.Version = running;
		}
		string path = Resolve(wanted);
		if (path == null || !File.Exists(path))
		{
			return null;
		}
		return Path.GetFullPath(path);
	}

	public AssemblyFlags FlagsForAssemblyWithFullName(string assemblyName)
	{
		if (this.FilenameForAssemblyWithFullName(assemblyName) == null)
		{
			return AssemblyFlags.NotLoaded;
		}
		AssemblyFlags flags = AssemblyFlags.Loaded | AssemblyFlags.GAC;
		if (PathAssemblyLoader.IsFrameworkToken(AssemblyNameReference.Parse(assemblyName).PublicKeyToken))
		{
			flags |= AssemblyFlags.Framework;
		}
		return flags;
	}
}
