/*
 * Reads and writes per-user folder paths as string values under one HKEY_CURRENT_USER subkey, one
 * value per type string. A single shared instance is reached through GetInstance. GetFolderPath
 * falls back to the caller's default when the value is missing or not a string. SetFolderPath
 * stores the path, creating the subkey on first use.
 */
using System;
using log4net;

using Microsoft.Win32;

using ZalriLio.Shared.Registry;
using ZalriLio.Shared.Utils;

sealed class FolderPathSettings
   {
   internal static FolderPathSettings GetInstance()
      {
      return m_Instance;
      }

   FolderPathSettings()
      {
      // Private constructor.
      }

   public string GetFolderPath( string type, string defaultPath )
      {
      IRegistryAccess registryAccess = null;
      string result = null;
      try
         {
         registryAccess = RegistryAccessFactory.GetLocalRegistryAccess( false );

         // The value is read only if it exists; a value that exists but is not a string becomes
         // null through the cast and so yields the default at the end.
         if (registryAccess.HasValue( Registry.CurrentUser, FolderPathsKey, type ))
            {
            result = registryAccess.GetValue( Registry.CurrentUser, FolderPathsKey, type, defaultPath ) as string;
            }

         // Disposed and nulled on the normal path, so the finally block disposes only when an
         // exception left the handle open; exceptions from opening or reading still reach the
         // caller.
         registryAccess.Dispose();
         registryAccess = null;
         }
      finally
         {
         // Errors from disposing during cleanup are swallowed so that any exception already in
         // flight is the one that propagates; the three severe runtime exceptions are rethrown
         // instead.
         try
            {
            if (registryAccess != null)
               registryAccess.Dispose();
            }
         catch (OutOfMemoryException)
            {
            throw;
            }
         catch (StackOverflowException)
            {
            throw;
            }
         catch (ExecutionEngineException)
            {
            throw;
            }
         catch (Exception)
            {
            }
         }

      return result ?? defaultPath;
      }

   public void SetFolderPath( string type, string path )
      {
      RegistryKey key = null;
      try
         {
         // CreateSubKey opens the key for writing and creates it if it does not exist yet.
         key = Registry.CurrentUser.CreateSubKey( FolderPathsKey );
         key.SetValue( type, path, RegistryValueKind.String );
         key.Close();
         key = null;
         }
      finally
         {
         try
            {
            if (key != null)
               key.Close();
            }
         catch (OutOfMemoryException)
            {
            throw;
            }
         catch (StackOverflowException)
            {
            throw;
            }
         catch (ExecutionEngineException)
            {
            throw;
            }
         catch (Exception)
            {
            }
         }
      }

   const string FolderPathsKey = "Software\\ZalriLio\\Exception Hunter\\Folder Paths";

   static readonly FolderPathSettings m_Instance = new FolderPathSettings();
   }
