/*
 * Represents one assembly, given either as a file or as a Cecil reference, for exception analysis.
 * The constructors fix a location, and SetLocation reads the assembly identity from the file, sets
 * a status and queues a load in the engine session. GetAssembly loads directly when nothing is
 * held yet. The identity properties read the AssemblyName first, then the Cecil reference, then
 * fall back to the file name. GetReferences reads the manifest with Cecil and asks the session's
 * factory for one object per distinct reference. Every namespace member calls Initialise under
 * aMutex, which loads the assembly and groups its classes by namespace once.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using Mono.Cecil;
using C5;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Engine;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.ExceptionHunter.Logic.CecilSPI;
using ZalriLio.Util;
using SCG = System.Collections.Generic;
using INamespace = ZalriLio.ExceptionHunter.Logic.INamespace;

/// <summary>
/// Status moves between Unknown, Unresolved, Invalid, OKNotLoaded and OKLoaded; each real change
/// raises OnStatusChanged, and a failure also keeps its exception in aException.
/// </summary>
internal class PortableExecutable : AssemblyBase
{
  // fields used for valid .NET assemblies
  private AssemblyName anAssemblyName;
  /// <summary>
  /// Set only by the reference constructor; the identity properties consult it only when
  /// anAssemblyName is null.
  /// </summary>
  private AssemblyNameReference anAssemblyNameReference;
  // fields used for managed/valid .NET assemblies
  private IAssembly anAssembly;

  private string aLocation;
  private string aFilename;
  /// <summary>
  /// Built once by GetReferences and cached, including the empty list kept when the manifest can't
  /// be read.
  /// </summary>
  private IList<IPortableExecutable> aReferences;
  /// <summary>
  /// Namespace name to namespace object, filled by Initialise; aNamespaces holds the same values
  /// sorted.
  /// </summary>
  private IDictionary<string, INamespace> aNamespaceMap;
  private IList<INamespace> aNamespaces;

  #region Constructors
  /// <summary>
  /// Create a new instance of <see cref="PortableExecutable"/>.
  /// </summary>
  internal PortableExecutable(IExceptionHunterSession session, string fullPathname) : base(session)
  {
    if (fullPathname == null)
    {
      throw new ArgumentNullException("fullPathname", DotNetAssemblyMessages.NullPathnameError);
    }
    // Whitespace-only paths are rejected as well as empty ones, so SetLocation always receives
    // visible text.
    if (fullPathname.Trim().Length == 0)
    {
      throw new ArgumentException(DotNetAssemblyMessages.EmptyPathnameError, "fullPathname");
    }
    SetLocation(fullPathname);
  }
  internal PortableExecutable(IExceptionHunterSession session, AssemblyNameReference reference) : base(session)
  {
    if (reference == null)
    {
      throw new ArgumentNullException("reference", DotNetAssemblyMessages.NullAssemblyNameRefError);
    }
    anAssemblyNameReference = reference;
    // The AssemblyName is rebuilt from the reference's full name so that name, version and culture
    // come from one place.
    anAssemblyName = new AssemblyName(anAssemblyNameReference.FullName);
    SetLocation(anAssemblyName.CodeBase);
    // This runs after SetLocation: with a non-null CodeBase to a missing file, SetLocation sets
    // Unresolved, and this line then sets OKNotLoaded because Location is non-null.
    SetStatus(Location == null ? PEStatus.Unresolved : PEStatus.OKNotLoaded);
  }
  #endregion

  #region Implementation of IPortableExecutable
  internal void SetLocation(string location)
  {
    // Perform some optimizations. If we have a null location or the location is
    // the same then don't do anything (the same as if we actually set the properties
    // to the same values) otherwise we'll keep firing events that cause frequent
    // UI updates (redraws).
    StringComparer comparer = StringComparer.Create(CultureInfo.CurrentUICulture, true);
    // The comparison is culture-aware and ignores case, so "C:\A.dll" followed by "c:\a.dll"
    // changes nothing and fires no events.
    if (location == null || comparer.Compare(aLocation, location) == 0)
    {
      return;
    }
    aLocation = location;

    // Although this should never happen we wrap it in a try..catch block just to
    // be safe. We'll just use the full location if we can't extract the file part.
    try { aFilename = Path.GetFileName(aLocation); }
    catch (ArgumentException) { aFilename = aLocation; }

    // New location - check it out and perform load if it looks OK.
    if (File.Exists(location))
    {
      try
      {
        // Reads only the assembly's identity from the file. Any of the listed failures marks the
        // object Invalid through SetException.
        anAssemblyName = AssemblyName.GetAssemblyName(location);
        SetStatus(PEStatus.OKNotLoaded);
      }
      catch (IOException ioEx) { SetException(ioEx); }                    // I/O error
      catch (SecurityException secEx) { SetException(secEx); }            // Missing permissions for the file or directory.
      catch (BadImageFormatException bifEx) { SetException(bifEx); }      // assemblyFile is not a valid assembly.
      catch (NotSupportedException nsEx) { SetException(nsEx); }          // The version of the runtime that is loading the assembly is later than this assembly.
      catch (InvalidOperationException ioEx) { SetException(ioEx); }      // The language used to write the file is not supported.
    }
    else SetStatus(PEStatus.Unresolved);

    // Only a successfully read name (status OKNotLoaded) leads to a queued load; Unresolved and
    // Invalid make LoadIfNecessary return at once.
    LoadIfNecessary(true);
  }

  /// <summary>
  /// Based upon the configured AssemblySearchPaths, will attempt to
  /// obtain the loaded version of this assembly.
  /// </summary>
  public override bool Load()
  {
    // Loads synchronously if nothing is held yet; true only when an engine assembly is now held.
    return GetAssembly() != null;
  }

  private PEStatus aStatus = PEStatus.Unknown;
  public override PEStatus Status { get { return aStatus; } }
  private void SetStatus(PEStatus status)
  {
    // Repeating the same status raises no event, so observers see transitions only.
    if (aStatus != status)
    {
      aStatus = status;
      OnStatusChanged();
    }
  }

  public override bool IsValidDotNetAssembly
  {
    // True whenever an identity is known, even when the file is missing or the load failed.
    get { return anAssemblyName != null || anAssemblyNameReference != null; }
  }

  public override string Name
  {
    get
    {
      if (anAssemblyName != null) return anAssemblyName.Name;
      if (anAssemblyNameReference != null) return anAssemblyNameReference.Name;
      // With no identity, the file name set by SetLocation is the only name, and it may be null.
      return aFilename;
    }
  }

  public override string FullName
  {
    get
    {
      if (anAssemblyName != null) return anAssemblyName.FullName;
      if (anAssemblyNameReference != null) return anAssemblyNameReference.FullName;
      return null;
    }
  }

  public override Version Version
  {
    get
    {
      if (anAssemblyName != null) return anAssemblyName.Version;
      if (anAssemblyNameReference != null) return anAssemblyNameReference.Version;
      return null;
    }
  }

  // We *must* ensure that this always comes back as something displayable, I
  // can remember the release when we *didn't* check for null in various places
  // and we got a lot of complaints.
  public override CultureInfo Culture
  {
    get
    {
      CultureInfo culture;
      if (anAssemblyName != null) culture = anAssemblyName.CultureInfo;
      else if (anAssemblyNameReference != null)
      {
        // For the invariant culture (or neutral, as this property is poorly named)
        // then the Culture property will come back null. The sensible value for
        // users is to have it displayed as "none", for our own purposes we will
        // just store the InvariantCulture object instead of a null reference;
        // this also makes testing for neutral culture easy.
        string cultureSpec = anAssemblyNameReference.Culture;
        culture = cultureSpec == null ? null : CultureInfo.GetCultureInfo(cultureSpec);
      }
      else culture = null;
      // A null culture from either source becomes InvariantCulture, so callers never get null.
      return culture ?? CultureInfo.InvariantCulture;
    }
  }

  private byte[] aPublicKeyToken = null;

  public override byte[] PublicKeyToken
  {
    get
    {
      if (anAssemblyName == null && anAssemblyNameReference == null) return null;
      // Cached after the first read; if the source returns null, it is read again on the next
      // call.
      if (aPublicKeyToken == null)
      {
        aPublicKeyToken = anAssemblyName != null
          ? anAssemblyName.GetPublicKeyToken()
          : anAssemblyNameReference.PublicKeyToken;
      }
      return aPublicKeyToken;
    }
  }

  private bool aIsInGac;
  public override bool IsInGac { get { return aIsInGac; } }

  public override string Location { get { return aLocation; } }

  public override SCG.IList<IPortableExecutable> GetReferences()
  {
    // Invalid assemblies return null rather than an empty list, and the work is done only on the
    // first call.
    if (aReferences == null && IsValidDotNetAssembly)
    {
      HashSet<IPortableExecutable> set = new HashSet<IPortableExecutable>();
      aReferences = new ArrayList<IPortableExecutable>();
      // Cecil reads the manifest from the file; with no location there is nothing to read and the
      // status becomes Unresolved.
      AssemblyDefinition manifest = aLocation == null ? null : ReadManifest(aLocation);
      if (manifest == null)
      {
        SetStatus(PEStatus.Unresolved);
      }
      else
      {
        PortableExecutableFactory factory = Session.PEFactory as PortableExecutableFactory;

        // Scan each module within our primary module for references,
        // so that we create the maximum number of assembly references.
        foreach (ModuleDefinition module in manifest.Modules)
        {
          foreach (AssemblyNameReference anr in module.AssemblyReferences)
          {
            IPortableExecutable pe = factory.FromReference(anr);
            // The set removes duplicates found across modules by the created objects' equality,
            // and the list keeps the order of first sight.
            if (!set.Contains(pe))
            {
              aReferences.Add(pe);
              set.Add(pe);
            }
          }
        }
        manifest.Dispose();
      }
    }
    return aReferences;
  }

  /// <summary>
  /// Cecil 0.11 throws where a file can't be read as an assembly; that gives null here, as the older
  /// Cecil's manifest reader did.
  /// </summary>
  private static AssemblyDefinition ReadManifest(string location)
  {
    try { return AssemblyDefinition.ReadAssembly(location); }
    catch (IOException) { return null; }
    catch (BadImageFormatException) { return null; }
    catch (UnauthorizedAccessException) { return null; }
  }
  #endregion

  internal static bool IsAssemblyLoaded(IAsyncEngineSession session, string name)
  {
    if (name == null) return false;
    // Case-sensitive, culture-aware comparison of full names against the engine's loaded
    // assemblies.
    StringComparer comparer = StringComparer.Create(CultureInfo.CurrentUICulture, false);
    foreach (IAssembly assembly in session.LoadedAssemblies)
    {
      if (comparer.Compare(assembly.FullName, name) == 0)
        return true;
    }
    return false;
  }

  private void SetException(Exception ex)
  {
    aException = ex;
    SetStatus(PEStatus.Invalid);
  }

  #region Loading
  private void LoadIfNecessary(bool asynchronous)
  {
    // Once an engine assembly is held, nothing is reloaded.
    if (anAssembly != null)
      return;

    // Unknown, Unresolved and Invalid objects are never loaded.
    switch (aStatus)
    {
      case PEStatus.OKNotLoaded:
      case PEStatus.OKLoaded:
        break;
      default:
        return;
    }

    string fullName = FullName;
    try
    {
      if (fullName != null)
      {
        if (log.IsDebugEnabled) log.Debug(String.Format("Attempting to load assembly '{0}'", fullName));
        // Ensure that the folder containing this assembly is in the logic assembly
        // search paths.
        IExceptionHunterSession contextSession = base.Session;
        string location = LocationDirectory;
        if (log.IsDebugEnabled) log.Debug(String.Format("Assembly lives in directory '{0}'", location));

        // The assembly's own folder is added to the search paths so the engine can find it and its
        // neighbours.
        if (location != null) contextSession.AssemblySearchPaths.Add(location);

        IAsyncEngineSession engineSession = contextSession.EngineSession;
        // An assembly already loaded by the engine is reused instead of loaded again.
        if (IsAssemblyLoaded(engineSession, fullName))
          anAssembly = engineSession[fullName];
        else if (asynchronous)
        {
          // Queued path: anAssembly stays null, and the task's handlers only update the status or
          // the exception.
          IAsyncTask task = engineSession.LoadAssemblyTask(fullName);
          task.TaskFinished += AssemblyLoadComplete;
          task.TaskException += AssemblyLoadFailed;
          engineSession.QueueTask(task);
        }
        else
          anAssembly = engineSession.LoadAssembly(fullName);

        if (log.IsDebugEnabled && anAssembly == null)
          log.Debug(String.Format("Unable to find assembly: {0}", fullName));
      }
      else if (log.IsDebugEnabled) log.Debug("Can't load assembly with null full name.");
      // Reached with a non-null assembly only from the lookup or the synchronous path.
      if (anAssembly != null)
        // Make sure that the status is set to loaded to make sure observers are notified correctly
        SetStatus(PEStatus.OKLoaded);
    }
    catch (TypeNotFoundException tnfEx) { SetException(tnfEx); }                // A type specified could not be located.
    catch (InvalidOperationException ioEx) { SetException(ioEx); }              // Attempting to queue an async task while already running.
    catch (IOException ioEx) { SetException(ioEx); }                            // An I/O error.
    catch (MemberAccessException mexEx) { SetException(mexEx); }                // A member could not be accessed.
    catch (NotSupportedException nsEx) { SetException(nsEx); }                  // The type does not represent a valid assembly file.
    catch (System.Reflection.AmbiguousMatchException amEx) { SetException(amEx); }  // More than one match found that matches the criteria (should never happen).
    catch (SecurityException secEx) { SetException(secEx); }                    // The caller does not have path discovery permission.
    catch (TypeLoadException tlEx) { SetException(tlEx); }                      // The specified name is not a valid assembly.
    catch (UnauthorizedAccessException uaEx) { SetException(uaEx); }  // File system error
  }

  /// <summary>
  /// Status becomes OKLoaded without setting anAssembly, so a later GetAssembly still loads
  /// synchronously, passing the status check.
  /// </summary>
  private void AssemblyLoadComplete(IAsyncTask task, EventArgs e)
  {
    // This will ensure that all necessary observers are notified correctly with the correct status
    SetStatus(PEStatus.OKLoaded);
  }

  private void AssemblyLoadFailed(IAsyncTask task, EventArgs e)
  {
    // The task's failure becomes this object's exception and the status becomes Invalid.
    SetException(task.Exception);
  }

  internal IAssembly GetAssembly()
  {
    // Synchronous, so a non-null return means the engine assembly is held.
    LoadIfNecessary(false);
    return anAssembly;
  }

  #endregion

  private readonly object aMutex = new object();

  private void Initialise()
  {
    try
    {
      lock (aMutex)
      {
        // Callers already hold aMutex, and the lock is re-entrant, so taking it again here doesn't
        // block. A finished build has both collections set.
        if (aNamespaceMap != null && aNamespaces != null)
          return;

        // The map is created before loading, so the name indexer has a map to search even when the
        // assembly can't be loaded.
        aNamespaceMap = new HashDictionary<string, INamespace>();

        IAssembly assembly = GetAssembly();

        // With no assembly, aNamespaces stays null, so the next call builds the map again.
        if (assembly == null)
          return;

        foreach (IClass type in assembly.Classes)
        {
          string namespaceName = SimpleNameHelper.GetNamespaceIfNotSynthesised(type);
          // Classes that yield no namespace name are left out of every namespace.
          if (namespaceName != null)
          {
            INamespace ns;
            if (!aNamespaceMap.Find(namespaceName, out ns))
            {
              ns = new AssemblyNamespace(this, namespaceName);
              aNamespaceMap.Add(namespaceName, ns);
            }
            (ns as AssemblyNamespace).Add(type);
          }
        }

        aNamespaces = new ArrayList<INamespace>(aNamespaceMap.Count);
        aNamespaces.AddAll(aNamespaceMap.Values);
        // Sorted once here, so both index lookups and Namespaces see the same order.
        aNamespaces.Sort(new NamespaceComparer());
      }
    }
    catch (Exception ex)
    {
      if (log.IsFatalEnabled) log.Fatal(String.Format("Uh-oh, namespace initialisation was badgered for '{0}': {1}", Name, ex.Message), ex);
      // The failure is logged as fatal, then rethrown unchanged to the caller.
      throw;
    }
  }

  public override int NamespaceCount
  {
    get
    {
      lock (aMutex)
      {
        Initialise();
        IList<INamespace> namespaces = aNamespaces;
        // Zero when the assembly couldn't be loaded.
        return namespaces == null ? 0 : namespaces.Count;
      }
    }
  }

  public override SCG.IList<INamespace> Namespaces
  {
    get
    {
      lock (aMutex)
      {
        Initialise();
        // An assembly that can't be loaded has no namespaces.
        return aNamespaces ?? new ArrayList<INamespace>(0);
      }
    }
  }

  private Exception aException;
  public override Exception Exception { get { return aException; } }

  public override INamespace this[string name]
  {
    get
    {
      lock (aMutex)
      {
        Initialise();
        INamespace namespaceObject;
        // An unknown name leaves namespaceObject null, and that null is returned.
        aNamespaceMap.Find(name, out namespaceObject);
        return namespaceObject;
      }
    }
  }

  public override INamespace this[int index]
  {
    get
    {
      lock (aMutex)
      {
        return Namespaces[index];
      }
    }
  }

  public override string ToString()
  {
    return FullName ?? Name;
  }

  public virtual bool Equals(PortableExecutable assembly)
  {
    if (((object)assembly) == null)
      return false;

    // Full names are compared first; if either is null, both locations are compared instead, for
    // example a resolved file against an unresolved reference.
    string lhs = FullName;
    string rhs = assembly.FullName;
    if (lhs == null || rhs == null)
    {
      lhs = aLocation;
      rhs = assembly.Location;
      if (lhs == null || rhs == null)
        return false;
    }
    // Case-sensitive, culture-aware comparison.
    return 0 == StringComparer.Create(CultureInfo.CurrentUICulture, false).Compare(lhs, rhs);
  }

  public override bool Equals(object obj)
  {
    return Equals(obj as PortableExecutable);
  }

  public override int GetHashCode()
  {
    // Equals matches full names, or locations where either full name is missing, so an object
    // with both can equal one by name and another by location: no key is shared by all that are
    // equal, and all hash alike.
    return 0;
  }

  public static bool operator ==(PortableExecutable lhs, PortableExecutable rhs)
  {
    // The casts to object call the reference test, so this operator isn't re-entered; two nulls
    // are equal.
    if (((object)lhs) == null)
    {
      return ((object)rhs) == null;
    }
    return lhs.Equals(rhs);
  }

  public static bool operator !=(PortableExecutable lhs, PortableExecutable rhs)
  {
    return !(lhs == rhs);
  }

  private static readonly log4net.ILog log = LogService.GetLogger(typeof(PortableExecutable));
}
