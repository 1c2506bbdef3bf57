using System;
using System.Globalization;
using System.Collections.Generic;

namespace ZalriLio.ExceptionHunter.Logic
{
	public enum PEStatus
	{
		Unknown=-2,

		OKNotLoaded=0,
		OKLoaded=1,

		Unresolved=2,

		Invalid=-1
	}

	public interface IPortableExecutable
	{
		bool Load();

		event EventHandler<EventArgs> StatusChanged;

		PEStatus Status
		{
			get;
		}

		Exception Exception
		{
			get;
		}

		bool IsValidDotNetAssembly
		{
			get;
		}

		bool IsLoaded
		{
			get;
		}

		/// <summary>
		/// Gets the display name for this assembly, as per Fusion.
		/// </summary>
		string FullName
		{
			get;
		}

		/// <summary>
		/// Gets the name of the assembly, eg 'System', or 'WindowsBase'.
		/// </summary>
		string Name
		{
			get;
		}

		/// <summary>
		/// Returns if the version of the underling portable executable is known.
		/// </summary>
		bool IsVersionKnown
		{
			get;
		}

		/// <summary>
		/// Gets the version of the assembly.
		/// </summary>
		Version Version
		{
			get;
		}

		/// <summary>
		/// Returns if culture of the underling portable executable is known.
		/// </summary>
		bool IsCultureKnown
		{
			get;
		}

		/// <summary>
		/// Gets the culture that the assembly supports.
		/// </summary>
		CultureInfo Culture
		{
			get;
		}

		/// <summary>
		/// Returns if public key token of the underling portable executable is known.
		/// </summary>
		bool IsPublicKeyTokenKnown
		{
			get;
		}

		/// <summary>
		/// Gets the eight-byte token that is the low-order bytes of the SHA-1 hash of the public key under which the assembly is signed. 
		/// </summary>
		byte[] PublicKeyToken
		{
			get;
		}

		/// <summary>
		/// Gets the eight-byte token that is the low-order bytes of the SHA-1 hash of the public key under which the assembly is signed.
		/// </summary>
		string PublicKeyTokenString
		{
			get;
		}

		/// <summary>
		/// Returns if the location of the underling portable executable is known.
		/// </summary>
		bool IsLocationKnown
		{
			get;
		}

		/// <summary>
		/// Gets whether we believe the assembly to be in the GAC.
		/// </summary>
		bool IsInGac
		{
			get;
		}

		/// <summary>
		/// Gets the absolute path to the file.
		/// Will return null if this PEs corresponding file cannot be found.
		/// </summary>
		string Location
		{
			get;
		}

		/// <summary>
		/// Will return <see cref="Location" /> without the filenames appended, or null if <see cref="Location" /> is null.
		/// </summary>
		string LocationDirectory
		{
			get;
		}

		/// <summary>
		/// Returns the IPs referenced by this PE
		/// </summary>
		/// <returns>List of IPs</returns>
		IList<IPortableExecutable> GetReferences();

		/// <summary>
		/// Returns the references that this and all transitively referenced portable executables have.
		/// </summary>
		IList<IPortableExecutable> GetReferencesRecursive();

		/// <summary>
		/// Returns the number of namespaces defined in this assembly.
		/// </summary>
		int NamespaceCount
		{
			get;
		}

		/// <summary>
		/// Returns a read-only collection of the namespaces defined in this assembly.
		/// </summary>
		IList<INamespace> Namespaces
		{
			get;
		}

		/// <summary>
		/// Returns the named namespace in the assembly.
		/// </summary>
		INamespace this[string name]
		{
			get;
		}

		/// <summary>
		/// Returns the namespace at the given index in the assembly.
		/// </summary>
		INamespace this[int index]
		{
			get;
		}

		/// <summary>
		/// Gets or sets whether this value has been added by the user, or was auto-loaded due to a user-added assembly reference.
		/// </summary>
		bool IsUserAdded
		{
			get;
			set;
		}
	}
}
