/*
 * Holds one assembly reference by its full display name, with settable ignore and resolved flags
 * and a location. Name, version, culture and key token are parsed again from the full name with
 * Mono.Cecil on every read, not cached.
 */
using System;
using System.Text;

using ZalriLio.ExceptionHunter.UI.Locator;

using Mono.Cecil;

internal sealed class MissingAssembly : IMissingAssembly {
	private bool _ignore;
	private bool _resolved;
	
	private readonly string _fullName;
	
	/// <summary>
	/// Stays null until a caller sets it.
	/// </summary>
	private string _location;
	
	public MissingAssembly(string fullName, bool ignore) {
		_fullName = fullName;
		_ignore = ignore;
	}
	
	public string FullName {
		get { return _fullName; }
	}
	
	public bool Ignore {
		get { return _ignore; }
		set { _ignore = value; }
	}
	
	public bool Resolved {
		get { return _resolved; }
		set { _resolved = value; }
	}
	
	public string Location {
		get { return _location; }
		set { _location = value; }
	}
	
	public string Name {
		get {
			AssemblyNameReference name = AssemblyNameReference.Parse(FullName);
			return name.Name;
		}
	}
	
	public string Version {
		get {
			AssemblyNameReference name = AssemblyNameReference.Parse(FullName);
			// ReSharper disable PossibleNullReferenceException
			return name.Version.ToString();
			// ReSharper restore PossibleNullReferenceException
		}
	}
	
	public string Culture {
		get {
			AssemblyNameReference name = AssemblyNameReference.Parse(FullName);
			return name.Culture;
		}
	}
	
	public string PublicKeyToken {
		get {
			AssemblyNameReference name = AssemblyNameReference.Parse(FullName);
			byte[] token = name.PublicKeyToken;
			// A name with no public key token yields "-" rather than an empty string.
			if (token == null)
				return "-";
			
			var sb = new StringBuilder();
			// Each byte becomes two lowercase hex digits, so 0xB7 gives "b7".
			foreach (byte b in token)
				sb.Append(b.ToString("x02"));
			
			return sb.ToString();
		}
	}
}
