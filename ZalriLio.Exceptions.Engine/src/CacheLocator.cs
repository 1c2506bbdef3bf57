/*
 * Finds writable cache folders and builds per-assembly cache file paths. GetCacheRoot and
 * GetTempCacheRoot each walk a lazy list of candidate folders built from environment variables and
 * system folders. Each keeps the first folder ValidatePath accepts and memoizes it under one
 * shared lock. GetCachePath names a file inside the main root from an assembly full name. When
 * that path would be too long, it falls back to an MD5-based name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

internal sealed class CacheLocator {
	
	private CacheLocator () {
	}
	
	[SpecialName]
	private static IEnumerable<string> Enumerate () {
		string envCache = Environment.GetEnvironmentVariable ("RGCACHE");
		
		if (envCache != null)
			yield return Path.Combine (envCache, "Exception Hunter");
		
		string envTemp = Environment.GetEnvironmentVariable ("RGTEMP");
		
		if (envTemp != null)
			yield return Path.Combine (Path.Combine (envTemp, "Caches"), "Exception Hunter");
		
		string envLocal = Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData);
		
		if (envLocal != null)
			yield return Path.Combine (Path.Combine (envLocal, "ZalriLio"), "Exception Hunter");
	}
	
	[SpecialName]
	private static IEnumerable<string> EnumerateTmp () {
		string envTemp = Environment.GetEnvironmentVariable ("RGTEMP");
		
		if (envTemp != null)
			yield return Path.Combine (envTemp, "Exception Hunter");
		
		string envTemp2 = Path.GetTempPath ();
		
		if (envTemp2 != null)
			yield return Path.Combine (Path.Combine (envTemp2, "ZalriLio"), "Exception Hunter");
	}
	
	private static readonly object cacheSync = new object ();
	
	/// <summary>
	/// If no candidate passes, null is returned and nothing is memoized, so each later call probes
	/// again and may create folders again.
	/// </summary>
	public static string GetCacheRoot () {
		lock (cacheSync) {
			if (primaryCache != null)
				return primaryCache;
			
			foreach (string path in Enumerate ()) {
				if (ValidatePath (path)) {
					primaryCache = path;
					
					break;
				}
			}
			
			return primaryCache;
		}
	}
	
	
	public static string GetTempCacheRoot () {
		lock (cacheSync) {
			if (secondaryCache != null)
				return secondaryCache;
			
			foreach (string path in EnumerateTmp ()) {
				if (ValidatePath (path)) {
					secondaryCache = path;
					
					break;
				}
			}
			
			return secondaryCache;
		}
	}
	
	/// <summary>
	/// Memoized roots, where null means not found yet. They are never reset once set, so a root
	/// deleted afterwards is still returned, and only GetCachePath re-creates its folder.
	/// </summary>
	private static string primaryCache = null, secondaryCache = null;
	/// <summary>
	/// Accepts a rooted path of at most 220 characters that is not blocked by a same-named file,
	/// exists or can be created, and takes a one-byte probe file. A folder created here stays even
	/// if the probe then fails.
	/// </summary>
	private static bool ValidatePath (string path) {
		try {
			if (string.IsNullOrEmpty (path))
				return false;
			
			if (!Path.IsPathRooted (path))
				return false;
			
			if (path.Length > 220) // long directory names break stuff at weird times
				return false;
			
			if (!Directory.Exists (path) && File.Exists (path)) // there's a file with the same name, so this isn't it.
				return false;
			
			if (!Directory.Exists (path))
				Directory.CreateDirectory (path);
			
			if (!Directory.Exists (path))
				return false;
			
			// The finally removes the probe file whether or not the write worked; a failed delete
			// is caught below and rejects the path.
			try {
				using (Stream stream = new FileStream (Path.Combine (path, "__TEST__.tmp"), FileMode.Create, FileAccess.Write)) {
					stream.WriteByte (1);
				}
			} finally {
				if (File.Exists (Path.Combine (path, "__TEST__.tmp")))
					File.Delete (Path.Combine (path, "__TEST__.tmp"));
			}
			
			return true;
		} catch (IOException) {
			return false;
		} catch (InvalidOperationException) {
			return false;
		} catch (AccessViolationException) {
			return false;
		} catch (UnauthorizedAccessException) {
			return false;
		}
	}
	
	private static char[] deny = Path.GetInvalidFileNameChars ();
	
	/// <summary>
	/// Replaces each character listed in deny with an underscore and keeps the rest, so "a/b"
	/// becomes "a_b".
	/// </summary>
	private static string CharCheck (string asStr) {
		StringBuilder builder = new StringBuilder ();
		
		for (int i = 0; i < asStr.Length; i ++) {
			char asChar = asStr[i];
			bool found = false;
			foreach (char bad in deny) {
				if (asChar == bad) {
					found = true;
					break;
				}
			}
			
			if (found)
				asChar = '_';
			
			builder.Append (asChar);
		}
		
		return builder.ToString ();
	}
	
	/// <summary>
	/// Returns null when there is no root, when the subfolder is blocked or cannot be created, when
	/// fullName is empty, or when the path stays over 259 characters. Only one leading dot is
	/// stripped from extension, so ".xml" becomes "xml" and null becomes "cache".
	/// </summary>
	public static string GetCachePath (string fullName, string extension, string subEntry) {
		if (!string.IsNullOrEmpty (extension) && extension[0] == '.')
			extension = extension.Substring (1);
		
		if (string.IsNullOrEmpty (extension))
			extension = "cache";
		
		string cache = GetCacheRoot ();
		
		if (string.IsNullOrEmpty (cache)) return null;
		
		if (!string.IsNullOrEmpty (subEntry)) {
			cache = Path.Combine (cache, subEntry);
			
			if (!Directory.Exists (cache)) {
				if (File.Exists (cache)) // there's a file with the same name, so this isn't it.
					return null;
				
				try {
					Directory.CreateDirectory (cache);
				} catch (IOException) {
					return null;
				} catch (InvalidOperationException) {
					return null;
				} catch (UnauthorizedAccessException) {
					return null;
				}
			}
		}
		
		if (!Directory.Exists (cache)) {
			try {
				Directory.CreateDirectory (cache);
			} catch (IOException) {
				return null;
			} catch (UnauthorizedAccessException) {
				return null;
			}
		}
		
		if (string.IsNullOrEmpty (fullName))
			return null;
		
		var name = Mono.Cecil.AssemblyNameReference.Parse (fullName);
		
		var sb = new StringBuilder ();
		
		sb.Append (name.Name);
		sb.Append ("-");
		sb.AppendFormat ("{0}.{1}.{2}.{3}", name.Version.Major, name.Version.Minor, name.Version.Build, name.Version.Revision);
		
		if (name.PublicKeyToken != null) {
			sb.Append ("-");
			
			foreach (byte b in name.PublicKeyToken)
				sb.AppendFormat ("{0:x2}", b);
		}
		
		sb.Append (".");
		sb.Append (extension);
		
		string file = Path.Combine (cache, CharCheck (sb.ToString ()));
		
		// Over the limit, the name becomes the 32-digit hex MD5 of the unsanitized name plus the
		// extension. If the folder path alone is too long, the check below still returns null.
		if (file.Length > 259) {
			using (System.Security.Cryptography.MD5 checker = System.Security.Cryptography.MD5.Create ()) {
				
				byte[] buffer1 = Encoding.UTF8.GetBytes (sb.ToString ());
				byte[] buffer2 = checker.ComputeHash (buffer1);
				
				StringBuilder sb2 = new StringBuilder ();
				
				foreach (byte b in buffer2)
					sb2.AppendFormat ("{0:x2}", b);
				
				sb2.Append (".");
				sb2.Append (extension);
				
				file = Path.Combine (cache, CharCheck (sb2.ToString ()));
			}
		}
		
		if (file.Length > 259)
			return null;
		
		return file;
	}
}
