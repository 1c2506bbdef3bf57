/*
 * Builds and caches portable-executable objects and looks them up either by file path or by
 * assembly full name. GetPE starts from a file on disk. FromReference and FromName start from an
 * assembly reference and find its location through the engine session, falling back to a hint
 * path. Both routes fill the two caches together under one lock, so an assembly reached first by
 * name and later by path, or the reverse, can end up as one shared instance. Dump copies the keys
 * of both caches for debugging.
 */
using System;
using System.Globalization;
using System.IO;
using ZalriLio.Exceptions.Engine;
using ZalriLio.ExceptionHunter.Logic;
using C5;
using Mono.Cecil;
using System.Reflection;

internal class PortableExecutableFactory
 : IPortableExecutableFactory
{
	private IExceptionHunterSession session;
	private IDictionary<string, IPortableExecutable> pe_cache;
	private IDictionary<string, IPortableExecutable> name_cache;
	private readonly object sync_root = new object();

	internal PortableExecutableFactory(IExceptionHunterSession session)
	{
		if (session == null)
		{
			throw new ArgumentNullException("session", PortableExecutableFactoryMessages.NullSessionError);
		}

		this.session = session;
		// Paths compare case-insensitively under the current UI culture, so "C:\A.dll" and
		// "c:\a.dll" hit the same entry, while name_cache uses the default string comparer.
		pe_cache = new HashDictionary<string, IPortableExecutable>(StringComparer.Create(CultureInfo.CurrentUICulture, true));
		name_cache = new HashDictionary<string, IPortableExecutable>();
	}

	public IPortableExecutable GetPE(string fullPathname)
	{
		if (fullPathname == null)
		{
			throw new ArgumentNullException("fullPathname", PortableExecutableFactoryMessages.NullPathnameError);
		}

		lock (sync_root)
		{
			IPortableExecutable pe;
			bool wasFound = pe_cache.Find(fullPathname, out pe);
			if (!wasFound)
			{
				pe = new PortableExecutable(session, fullPathname);

				var peImpl = pe as PortableExecutable;
				var assemblyFullName = peImpl.FullName;
				if (assemblyFullName != null)
				{
					var peDirectory = pe.LocationDirectory;
					if (peDirectory != null)
					{
						session.AssemblySearchPaths.Add(peDirectory);
					}

					// If this assembly name was already seen, through FromReference or another
					// path, the existing instance is kept and moved to this path. Both pe_cache
					// keys then point at one object whose Location is now fullPathname.
					if (name_cache.Contains(assemblyFullName))
					{
						var dupePe = name_cache[assemblyFullName];
						(dupePe as PortableExecutable).SetLocation(fullPathname);

						pe = dupePe;
					}
					else
					{
						name_cache.Add(assemblyFullName, pe);
					}
				}

				// The object is cached by path even when FullName is null, so the same file is not
				// opened again on the next call.
				pe_cache.Add(fullPathname, pe);

				if (log.IsDebugEnabled)
				{
					log.Debug(string.Format("Grabbed '{0}' from '{1}'", assemblyFullName, pe.Location));
				}
			}
			return pe;
		}
	}

	/// <summary>
	/// On a miss, the location comes first from the new object itself, then from the engine
	/// session's locator, and only then from hintPathname.
	/// </summary>
	internal IPortableExecutable FromReference(AssemblyNameReference reference, string hintPathname)
	{
		if (reference == null)
		{
			throw new ArgumentNullException("reference", PortableExecutableFactoryMessages.Err_NullAssemblyNameRef);
		}

		IPortableExecutable pe;
		var refName = reference.FullName;

		lock (sync_root)
		{
			var wasFound = name_cache.Find(refName, out pe);
			if (!wasFound)
			{
				if (log.IsDebugEnabled)
				{
					log.Debug(string.Format("Supplied path: {0}", hintPathname));
				}

				pe = new PortableExecutable(session, reference);

				var location = pe.Location;
				if (location == null)
				{
					location = session.EngineSession.LocateAssembly(refName);
					if (location != null)
					{
						(pe as PortableExecutable).SetLocation(location);
					}

					if (log.IsDebugEnabled)
					{
						log.Debug(string.Format("Located '{0}' at '{1}'", refName, location));
					}
				}

				// The chosen location overwrites any pe_cache entry, replacing an instance that
				// GetPE stored for that path. With no location and no hint, the object is cached
				// by name only.
				if (location != null)
				{
					if (pe_cache.Contains(location))
					{
						pe_cache[location] = pe;
					}
					else
					{
						pe_cache.Add(location, pe);
					}
				}
				else if (hintPathname != null)
				{
					(pe as PortableExecutable).SetLocation(hintPathname);

					pe_cache[hintPathname] = pe;
				}

				name_cache.Add(refName, pe);
			}
		}
		return pe;
	}

	internal IPortableExecutable FromReference(AssemblyNameReference reference)
	{
		return FromReference(reference, null);
	}

	internal IPortableExecutable FromName(string assemblyName)
	{
		// The name passes through System.Reflection.AssemblyName to get its full form before Cecil
		// parses it. The raw string is what goes to the locator for the hint.
		var argAssemblyName = new AssemblyName(assemblyName);
		var reference = AssemblyNameReference.Parse(argAssemblyName.FullName);
		return FromReference(reference, session.EngineSession.LocateAssembly(assemblyName));
	}

	internal void Dump(TextWriter writer)
	{
		ArrayList<string> assemblyNameSet, fullPathnameSet;
		// Keys are copied under the lock and written after it is released, so a slow writer does
		// not block other factory calls.
		lock (sync_root)
		{
			assemblyNameSet = new ArrayList<string>();
			assemblyNameSet.AddAll(name_cache.Keys);

			fullPathnameSet = new ArrayList<string>();
			fullPathnameSet.AddAll(pe_cache.Keys);
		}

		writer.WriteLine("Assembly names:");
		foreach (var assemblyName in assemblyNameSet)
		{
			writer.WriteLine("---- {0}", assemblyName);
		}

		writer.WriteLine("File names:");
		foreach (var fullPathname in fullPathnameSet)
		{
			writer.WriteLine("---- {0}", fullPathname);
		}
	}

	internal void Dump()
	{
		Dump(Console.Out);
	}

	private static readonly log4net.ILog log = ZalriLio.Util.LogService.GetLogger(typeof(PortableExecutableFactory));
}
