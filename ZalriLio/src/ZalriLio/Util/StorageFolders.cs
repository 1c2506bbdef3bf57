using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

using Microsoft.Win32;

using ZalriLio.Shared.Registry;

namespace ZalriLio.Util
{
	public static class StorageFolders
	{
		public static string GetDefaultSettingsFolderPath()
		{
			// Two path parts rather than one holding a backslash, which Linux would take as part of a name.
			return Path.Combine(
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalriLio"),
				"Exception Hunter"
			);
		}

		private static string GetFolderPath(string registryValueName)
		{
			lock(getFolderPathLocker)
			{
				// see if we already have a value cached
				string resolvedValue;
				folderPathCache.TryGetValue(registryValueName, out resolvedValue);

				if(null==resolvedValue)
				{
					try
					{
						// read the value from the registry
						IRegistryAccess reg=RegistryAccessFactory.GetLocalRegistryAccess(false);
						try
						{
							// try to resolve the path
							if(reg.HasKey(Registry.CurrentUser, settingsKey))
							{
								resolvedValue=reg.GetValue(Registry.CurrentUser, settingsKey, registryValueName, null) as string;
								if(null==resolvedValue)
								{
									resolvedValue=GetDefaultSettingsFolderPath();
								}

								// make sure the directory exists
								try
								{
									if(!Directory.Exists(resolvedValue))
									{
										Directory.CreateDirectory(resolvedValue);
									}
								}
								catch(ArgumentException)
								{
									resolvedValue=GetDefaultSettingsFolderPath();
								}
								catch(FormatException)
								{
									resolvedValue=GetDefaultSettingsFolderPath();
								}
								catch(InvalidOperationException)
								{
									resolvedValue=GetDefaultSettingsFolderPath();
								}
								catch(IOException)
								{
									resolvedValue=GetDefaultSettingsFolderPath();
								}
								catch(NotSupportedException)
								{
									resolvedValue=GetDefaultSettingsFolderPath();
								}
								catch(OperationCanceledException)
								{
									resolvedValue=GetDefaultSettingsFolderPath();
								}
								catch(UnauthorizedAccessException)
								{
									resolvedValue=GetDefaultSettingsFolderPath();
								}
								catch(SecurityException)
								{
									resolvedValue=GetDefaultSettingsFolderPath();
								}
							}
							else
							{
								resolvedValue=GetDefaultSettingsFolderPath();
							}
						}
						finally
						{
							if(null!=reg)
							{
								reg.Dispose();
							}
						}
					}
					catch(OutOfMemoryException)
					{
						// no idea if this is even possible, but don't want to eat these ones
						throw;
					}
					catch(StackOverflowException)
					{
						// no idea if this is even possible, but don't want to eat these ones
						throw;
					}
					catch(ExecutionEngineException)
					{
						// no idea if this is even possible, but don't want to eat these ones
						throw;
					}
					catch(Exception)
					{
						// the registry can't be read: use the default rather than caching no folder
						resolvedValue=GetDefaultSettingsFolderPath();
					}

					folderPathCache.Add(registryValueName, resolvedValue);
				}

				return resolvedValue;
			}
		}

		public static string GetLoggingFolderPath()
		{
			return GetFolderPath("Logging Folder");
		}

		private const string settingsKey=@"Software\ZalriLio\Exception Hunter";

		private static readonly object getFolderPathLocker=new object();
		private static readonly IDictionary<string, string> folderPathCache=new Dictionary<string, string>();
	}
}
