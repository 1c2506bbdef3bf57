// Stand-in for ZalriLio.Shared (not served by any package registry here): read access to the
// registry over Microsoft.Win32.Registry. Mono keeps the registry in files (CurrentUser under
// ~/.mono/registry, LocalMachine under MONO_REGISTRY_PATH when it is set).
using System;
using Microsoft.Win32;

namespace ZalriLio.Shared.Registry
{
	/// <summary>Reads keys and values below a root key; a missing key reads as empty, never as an error.</summary>
	public interface IRegistryAccess : IDisposable
	{
		bool HasKey(RegistryKey root, string subKey);

		bool HasValue(RegistryKey root, string subKey, string valueName);

		/// <summary>The value, or <paramref name="defaultValue"/> when the key or the value is missing.</summary>
		object GetValue(RegistryKey root, string subKey, string valueName, object defaultValue);

		string[] GetValueNames(RegistryKey root, string subKey);

		string[] GetSubKeyNames(RegistryKey root, string subKey);
	}

	public static class RegistryAccessFactory
	{
		/// <summary>Registry access on this machine. <paramref name="readOnly"/> opens keys for reading only.</summary>
		public static IRegistryAccess GetLocalRegistryAccess(bool readOnly)
		{
			return new LocalRegistryAccess(readOnly);
		}
	}

	internal sealed class LocalRegistryAccess : IRegistryAccess
	{
		private readonly bool m_ReadOnly;
		private bool m_Disposed;

		internal LocalRegistryAccess(bool readOnly)
		{
			m_ReadOnly = readOnly;
		}

		public bool HasKey(RegistryKey root, string subKey)
		{
			using (RegistryKey key = Open(root, subKey))
			{
				return key != null;
			}
		}

		public bool HasValue(RegistryKey root, string subKey, string valueName)
		{
			using (RegistryKey key = Open(root, subKey))
			{
				return key != null && Array.IndexOf(key.GetValueNames(), valueName ?? string.Empty) >= 0;
			}
		}

		public object GetValue(RegistryKey root, string subKey, string valueName, object defaultValue)
		{
			using (RegistryKey key = Open(root, subKey))
			{
				return key == null ? defaultValue : key.GetValue(valueName, defaultValue);
			}
		}

		public string[] GetValueNames(RegistryKey root, string subKey)
		{
			using (RegistryKey key = Open(root, subKey))
			{
				return key == null ? new string[0] : key.GetValueNames();
			}
		}

		public string[] GetSubKeyNames(RegistryKey root, string subKey)
		{
			using (RegistryKey key = Open(root, subKey))
			{
				return key == null ? new string[0] : key.GetSubKeyNames();
			}
		}

		public void Dispose()
		{
			m_Disposed = true;
		}

		private RegistryKey Open(RegistryKey root, string subKey)
		{
			if (m_Disposed)
				throw new ObjectDisposedException(GetType().Name);
			if (root == null)
				throw new ArgumentNullException("root");
			if (string.IsNullOrEmpty(subKey))
				throw new ArgumentException("A sub key must be named.", "subKey");
			return root.OpenSubKey(subKey, !m_ReadOnly);
		}
	}
}
