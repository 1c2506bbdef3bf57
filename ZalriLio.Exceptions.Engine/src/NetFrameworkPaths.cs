/*
 * Maps framework version values to folders, core assembly names and display names, and tests
 * whether a path lies under the framework root. With SYSTEMROOT set, the root is built from it;
 * otherwise every real version maps to the running runtime's folders. The 3.0 and 3.5 lists layer
 * the 2.0 folder and the v3.0 subfolders, and 3.5 adds a located v3.5 folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;

internal sealed class NetFrameworkPaths {
	
	private NetFrameworkPaths () {
	}
	
	[System.Runtime.CompilerServices.SpecialName]
	private static string WindowsDirectory () {
		// Off Windows (SYSTEMROOT unset, e.g. under Mono) the framework folders are those of the
		// running framework: its parent folder holds them all (e.g. /usr/lib/mono: 4.5, gac).
		if (Environment.GetEnvironmentVariable ("SYSTEMROOT") == null)
			return Path.GetDirectoryName (RuntimeEnvironment.GetRuntimeDirectory ().TrimEnd (Path.DirectorySeparatorChar));
		return Path.Combine (Path.Combine (Environment.GetEnvironmentVariable ("SYSTEMROOT"), "Microsoft.NET"), "Framework");
	}
	
	// The running framework's folder and its Facades folder, where one exists.
	private static string[] RunningFrameworkDirectories () {
		string runtime = RuntimeEnvironment.GetRuntimeDirectory ();
		string facades = Path.Combine (runtime, "Facades");
		if (Directory.Exists (facades))
			return new string[] { runtime, facades };
		return new string[] { runtime };
	}
	
	[System.Runtime.CompilerServices.SpecialName]
	private static string WFDirectory () {
		return Path.Combine (WindowsDirectory (), "v3.0");
	}
	
	/// <summary>
	/// Case-insensitive prefix test on the absolute path. A separator is appended to the root
	/// first, so a sibling folder such as Framework64 does not match Framework. The root folder
	/// itself, given without a trailing separator, returns false.
	/// </summary>
	public static bool IsInFrameworkDirectory (string path) {
		if (string.IsNullOrEmpty (path))
			return false;
		
		path = Path.GetFullPath (path);
		
		string fmDir = WindowsDirectory ();
		
		if (fmDir.Length <= 0)
			return false;
		
		if (fmDir[fmDir.Length - 1] != Path.DirectorySeparatorChar)
			fmDir += Path.DirectorySeparatorChar;
		
		fmDir = fmDir.ToLower (CultureInfo.InvariantCulture);
		path = path.ToLower (CultureInfo.InvariantCulture);
		
		if (path.StartsWith (fmDir))
			return true;
		
		return false;
	}
	
	public static IEnumerable<string> GetFrameworkDirectories (NetFrameworkVersion version) {
		// Without SYSTEMROOT (not Windows) only the running framework is installed: it stands in
		// for every version.
		if (Environment.GetEnvironmentVariable ("SYSTEMROOT") == null && version != NetFrameworkVersion.NoFramework && version != NetFrameworkVersion.Unknown)
			return RunningFrameworkDirectories ();
		// Named versions map to fixed folder names under the root, and existence is checked only
		// for 3.5.
		switch (version) {
			case NetFrameworkVersion.Net10:
				return new string[] { Path.Combine (WindowsDirectory (), "v1.0.3705") };
			
			case NetFrameworkVersion.Net11:
				return new string[] { Path.Combine (WindowsDirectory (), "v1.1.4322") };
			
			case NetFrameworkVersion.Net20:
				return new string[] { Path.Combine (WindowsDirectory (), "v2.0.50727") };
			
			case NetFrameworkVersion.Net30:
				return new string[] {
					Path.Combine (WindowsDirectory (), "v2.0.50727"),
					Path.Combine (WFDirectory (), "Windows Communication Foundation"),
					Path.Combine (WFDirectory (), "Windows Workflow Foundation"),
					Path.Combine (WFDirectory (), "WPF"),
				};
			
			
			case NetFrameworkVersion.Net35:
				// Prefers v3.5.20404; otherwise it takes the first folder whose name starts with
				// v3.5, in the order Directory.GetDirectories returns them. With no such folder,
				// FrameworkNotInstalledException is thrown, and if the root itself is missing,
				// GetDirectories throws first.
				string netCore = Path.Combine (WindowsDirectory (), "v3.5.20404");
				
				if (!Directory.Exists (netCore)) {
					netCore = null;
					
					foreach (string path in Directory.GetDirectories (WindowsDirectory ())) {
						if (Path.GetFileName (path).StartsWith ("v3.5")) {
							netCore = path;
							break;
						}
					}
				}
				
				if (string.IsNullOrEmpty (netCore))
					throw new FrameworkNotInstalledException (ExceptionMessages.NET35NotInstalled ());
				
				return new string[] {
					Path.Combine (WindowsDirectory (), "v2.0.50727"),
					Path.Combine (WFDirectory (), "Windows Communication Foundation"),
					Path.Combine (WFDirectory (), "Windows Workflow Foundation"),
					Path.Combine (WFDirectory (), "WPF"),
					netCore
				};
			
			// Reached only when SYSTEMROOT is set. The runtime's version string selects one of the
			// three older entries; any other value uses the running runtime's folder and its
			// Facades folder.
			case NetFrameworkVersion.RunningFramework:
				string sysVers = RuntimeEnvironment.GetSystemVersion ();
				
				switch (sysVers) {
					case "v1.0.3705":
						return GetFrameworkDirectories (NetFrameworkVersion.Net10);
					
					case "v1.1.4322":
						return GetFrameworkDirectories (NetFrameworkVersion.Net11);
					
					case "v2.0.50727":
						return GetFrameworkDirectories (NetFrameworkVersion.Net20);
				}
				
				return RunningFrameworkDirectories ();
			
			
			// NoFramework gives an empty list on every platform, while Unknown and any unlisted
			// value return null.
			case NetFrameworkVersion.NoFramework:
				return new string[0];
			
			default:
				return null;
		}
	}
	
	/// <summary>
	/// Full names of the core and System assemblies for a version. Versions 3.0 and 3.5 share the
	/// 2.0 names, and RunningFramework reads the names of the assemblies that actually hold object
	/// and Uri. Version 1.0 throws, and unlisted values return null.
	/// </summary>
	public static IEnumerable<string> GetFrameworkAssemblyNames (NetFrameworkVersion version) {
		switch (version) {
			case NetFrameworkVersion.Net11:
				return new string[] {
					"mscorlib, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
					"System, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"
				};
			
			case NetFrameworkVersion.Net20:
			case NetFrameworkVersion.Net30:
			case NetFrameworkVersion.Net35:
				return new string[] {
					"mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
					"System, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
				};
			
			case NetFrameworkVersion.Net10:
				throw new InvalidOperationException (ExceptionMessages.NoMinimumVersionForNET10 ());
			
			case NetFrameworkVersion.RunningFramework:
				return new string[] {
					typeof (object).Assembly.FullName,
					typeof (Uri).Assembly.FullName
				};
			
			case NetFrameworkVersion.NoFramework:
				return new string[0];
			
			default:
				return null;
		}
	}
	
	
	/// <summary>
	/// Display text for a version. RunningFramework yields the runtime's own version string, and
	/// unlisted values use the enum name.
	/// </summary>
	public static string GetFrameworkVersionName (NetFrameworkVersion version) {
		switch (version) {
			case NetFrameworkVersion.NoFramework:
				return "No framework";
			
			case NetFrameworkVersion.RunningFramework:
				return RuntimeEnvironment.GetSystemVersion ();
			
			case NetFrameworkVersion.Net10:
				return "1.0.3705";
			
			case NetFrameworkVersion.Net11:
				return "1.1.4322";
			
			case NetFrameworkVersion.Net20:
				return "2.0.50727";
			
			case NetFrameworkVersion.Net30:
				return "3.0";
			
			case NetFrameworkVersion.Net35:
				return "3.5";
			
			default:
				return version.ToString ();
		}
	}
}
