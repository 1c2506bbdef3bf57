/*
 * Lists installed versions found as subkeys of HKLM SOFTWARE\Microsoft\VisualStudio, limited to
 * 7.0, 7.1, 8.0 and 9.0 whose InstallDir names an existing folder. Each such install yields one
 * entry with no running object, followed by one entry per running DTE object of that version from
 * RunningDteLocator. The combined list is sorted by the entries' own ordering before it is
 * returned. A single shared instance is reached through GetInstance.
 */
using System;
using System.Collections.Generic;
using System.IO;

using log4net;

using Microsoft.Win32;

using ZalriLio.Shared.Registry;
using ZalriLio.Shared.Utils;
using ZalriLio.ExceptionHunter.UI;

sealed class VisualStudioInstallLocator
   {
   internal static VisualStudioInstallLocator GetInstance()
      {
      return m_Instance;
      }

   VisualStudioInstallLocator()
      {
      // Private constructor.
      }

   public IList<VisualStudioEntry> GetInstalledVersions()
      {
      IList<VisualStudioEntry> result = new List<VisualStudioEntry>();
      IRegistryAccess registryAccess = null;
      try
         {
         registryAccess = RegistryAccessFactory.GetLocalRegistryAccess( false );

         string[] keyNames = registryAccess.GetSubKeyNames( Registry.LocalMachine, "SOFTWARE\\Microsoft\\VisualStudio" );

         foreach (string keyName in keyNames)
            {
            // Errors while handling one subkey skip only that version.
            try
               {
               int major;
               int minor;
               // Only these four names pass, which is what keeps the single-digit parsing below
               // valid.
               if (keyName != "7.0" && keyName != "7.1" && keyName != "8.0" && keyName != "9.0")
                  continue;

               // Reads the digit before and after the dot, e.g. "7.1" gives major 7 and minor 1.
               major = int.Parse( keyName.Substring( 0, 1 ) );
               minor = int.Parse( keyName.Substring( 2, 1 ) );

               string path = registryAccess.GetValue( Registry.LocalMachine, string.Format( "{0}\\{1}", "SOFTWARE\\Microsoft\\VisualStudio", keyName ), "InstallDir", null ) as string;
               if (path != null && Directory.Exists( path ))
                  {
                  string fullVersion;
                  switch (major)
                     {
                     case 7:
                        // 7.1 maps to the 2003 name and 7.0 to the 2002 one.
                        fullVersion = minor == 1 ? "Visual Studio .NET 2003" : "Visual Studio .NET 2002";
                        break;
                     case 8:
                        fullVersion = "Visual Studio 2005";
                        break;
                     case 9:
                        fullVersion = "Visual Studio 2008";
                        break;
                     default:
                        // Continue here moves on to the next subkey rather than just leaving the
                        // switch.
                        continue;
                     }

                  result.Add( new VisualStudioInstall( major, minor, fullVersion, path, null, null ) );
                  foreach (DteInstance runningObject in RunningDteLocator.FindDteInstances( major, minor ))
                     {
                     result.Add( new VisualStudioInstall( major, minor, fullVersion, path, runningObject.RunningObjectName, runningObject.GetDte() ) );
                     }
                  }
               }
            catch (ArgumentException)
               {
               }
            catch (FormatException)
               {
               }
            catch (IOException)
               {
               }
            catch (System.Security.SecurityException)
               {
               }
            }

         ((List<VisualStudioEntry>)result).Sort();

         // Disposed and nulled on the success path so the finally disposes only after an
         // exception; errors from listing subkeys or sorting reach the caller.
         registryAccess.Dispose();
         registryAccess = null;
         }
      finally
         {
         if (registryAccess != null)
            {
            try
               {
               registryAccess.Dispose();
               }
            catch (Exception)
               {
               }
            }
         }

      return result;
      }

   static readonly VisualStudioInstallLocator m_Instance = new VisualStudioInstallLocator();
   }
