/*
 * An assembly loaded into a session (IAssembly): its names, file, flags and the types its loader
 * read, by full name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;

internal sealed class LoadedAssembly : IAssembly
{
	private readonly string fullName;

	private readonly string fileName;

	private readonly AssemblyFlags flags;

	private readonly IAssemblyLoader loader;

	private readonly Dictionary<string, ILoadedType> types = new Dictionary<string, ILoadedType>();

	private readonly List<ILoadedType> typeList = new List<ILoadedType>();

	public LoadedAssembly(string fullName, string fileName, AssemblyFlags flags, IAssemblyLoader loader, IEnumerable<ILoadedType> loadedTypes)
	{
		// Interned, so assemblies with the same full name share one string instance.
		this.fullName = string.Intern(fullName);
		this.fileName = fileName;
		this.flags = flags;
		this.loader = loader;
		// Keeps the first type for each full name and skips later duplicates, so the dictionary
		// and the list hold the same types and the list keeps input order.
		foreach (ILoadedType type in loadedTypes)
		{
			if (!this.types.ContainsKey(type.FullTypeName))
			{
				this.types[type.FullTypeName] = type;
				this.typeList.Add(type);
			}
		}
	}

	public string Name
	{
		get
		{
			// Cuts at the first comma, so "A, Culture=neutral" gives "A". A name without a comma
			// is returned whole.
			int comma = this.fullName.IndexOf(',');
			return comma < 0 ? this.fullName : this.fullName.Substring(0, comma);
		}
	}

	public string FullName
	{
		get { return this.fullName; }
	}

	public string FileName
	{
		get { return this.fileName; }
	}

	public AssemblyFlags Flags
	{
		get { return this.flags; }
	}

	internal IAssemblyLoader Loader
	{
		get { return this.loader; }
	}

	internal IEnumerable<ILoadedType> Types
	{
		get { return this.typeList; }
	}

	/// <summary>
	/// Unlike the indexer, this looks up the exact name only, includes types that are not IClass
	/// and reports a failed lookup by returning false.
	/// </summary>
	internal bool TryGetType(string typeName, out ILoadedType type)
	{
		return this.types.TryGetValue(typeName, out type);
	}

	public ICollection<IClass> Classes
	{
		get
		{
			// Builds a new list on each read, holding only the loaded types that are IClass, in
			// input order. Changes to it do not reach the assembly.
			List<IClass> classes = new List<IClass>(this.typeList.Count);
			foreach (ILoadedType type in this.typeList)
			{
				IClass cls = type as IClass;
				if (cls != null)
				{
					classes.Add(cls);
				}
			}
			return classes;
		}
	}

	public IClass this[string className]
	{
		get
		{
			ILoadedType type;
			// Tries the name as given, then with '+' replaced by '/', so "Outer+Inner" also finds
			// a type stored as "Outer/Inner".
			if (className != null && (this.types.TryGetValue(className, out type) || this.types.TryGetValue(className.Replace('+', '/'), out type)))
			{
				IClass cls = type as IClass;
				if (cls != null)
				{
					return cls;
				}
			}
			// A null name, an unknown name or a type that is not IClass all end here with
			// TypeNotFoundException.
			throw new TypeNotFoundException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.TypeNotFound(), className));
		}
	}

	public override string ToString()
	{
		return this.fullName;
	}
}
