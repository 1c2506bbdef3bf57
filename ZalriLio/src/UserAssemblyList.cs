/*
 * Keeps a per-user, insertion-ordered list of assembly paths, persisted under a HKEY_CURRENT_USER
 * subkey. A list keeps the order and a hash set answers membership; both change together under one
 * lock. Each add or remove that changes the contents rewrites the whole registry key through Save.
 * Load reads the key back, adding paths of files that exist, and sets a flag so the Save calls its
 * adds trigger do nothing. Enumeration works on a copy taken under the lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using log4net;

using Microsoft.Win32;

using ZalriLio.Shared.Registry;
using ZalriLio.Shared.Utils;

using C5;

class UserAssemblyList
   :
   IEnumerable<string>
   {
   internal UserAssemblyList()
      {
      // Both collections use the same case-insensitive comparer for the current UI culture, so
      // paths differing only in case count as duplicates.
      m_QuickStringList = new ArrayList<string>( StringComparer.Create( CultureInfo.CurrentUICulture, true ) );
      m_QuickStringCollection = new C5.HashSet<string>( StringComparer.Create( CultureInfo.CurrentUICulture, true ) );
      }

   public bool Contains( string di )
      {
      lock (m_Lock)
         {
         return m_QuickStringCollection.Contains( di );
         }
      }

   /// <summary>
   /// Each new value saves on its own, so adding n new paths rewrites the key n times; the lock is
   /// re-entrant, so Add2 can take it again.
   /// </summary>
   public void AddRange( IEnumerable<string> d )
      {
      lock (m_Lock)
         {
         foreach (string value in d)
            {
            Add2( value );
            }
         }
      }

   public void Add2( string d )
      {
      lock (m_Lock)
         {
         // A value already present is ignored and causes no save.
         if (!m_QuickStringCollection.Contains( d ))
            {
            m_QuickStringList.Add( d );
            ((IExtensible<string>)m_QuickStringCollection).Add( d );
            Save();
            }
         }
      }

   public void Remove( string item )
      {
      lock (m_Lock)
         {
         if (m_QuickStringCollection.Contains( item ))
            {
            m_QuickStringList.Remove( item );
            m_QuickStringCollection.Remove( item );
            Save();
            }
         }
      }

   /// <summary>
   /// Copied under the lock so the caller gets a snapshot that later changes do not affect.
   /// </summary>
   public string[] ToArray()
      {
      lock (m_Lock)
         {
         var count = m_QuickStringList.Count;
         string[] result = new string[count];
         if (count > 0)
            m_QuickStringList.CopyTo( result, 0 );
         return result;
         }
      }

   /// <summary>
   /// Works on a snapshot, since the live list shrinks as items go; each Remove saves separately
   /// and the lock is not held across the whole loop.
   /// </summary>
   public void Clear()
      {
      var items = ToArray();
      foreach (var item in items)
         {
         Remove( item );
         }
      }

   internal void Load()
      {
      lock (m_Lock)
         {
         IRegistryAccess registryAccess = null;
         // Set before any Add2 so the Save each add calls returns at once and the key is not
         // rewritten while it is being read.
         m_AlreadyUpdatingRegistry = true;
         // The failures listed below end the load silently, keeping the entries added before the
         // failure; the list is not cleared first, so existing entries stay.
         try
            {
            registryAccess = RegistryAccessFactory.GetLocalRegistryAccess( true );

            if (registryAccess.HasKey( Registry.CurrentUser, UserAssembliesKey ))
               {
               foreach (string name in registryAccess.GetValueNames( Registry.CurrentUser, UserAssembliesKey ))
                  {
                  string path = registryAccess.GetValue( Registry.CurrentUser, UserAssembliesKey, name, null ) as string;
                  if (path != null)
                     {
                     try
                        {
                        // Paths to missing files are not added, so they drop out of the registry
                        // at the next save.
                        if (System.IO.File.Exists( path ) && !Contains( path ))
                           {
                           Add2( path );
                           }
                        }
                     catch (FormatException)
                        {
                        // ignore
                        }
                     }
                  }
               }

            registryAccess.Dispose();
            registryAccess = null;
            }
         catch (ArgumentException)
            {
            }
         catch (InvalidOperationException)
            {
            }
         catch (NotSupportedException)
            {
            }
         catch (System.Security.SecurityException)
            {
            }
         catch (TypeInitializationException)
            {
            }
         catch (System.IO.IOException)
            {
            }
         catch (UnauthorizedAccessException)
            {
            }
         catch (FormatException)
            {
            }
         finally
            {
            try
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
            finally
               {
               // Reset in an inner finally so saving is re-enabled even if cleanup throws.
               m_AlreadyUpdatingRegistry = false;
               }
            }
         }
      }

   internal void Save()
      {
      lock (m_Lock)
         {
         // Writes are skipped while Load is filling the list.
         if (m_AlreadyUpdatingRegistry)
            {
            return;
            }

         IRegistryAccess overwritingRegistryAccess = null;
         RegistryKey key = null;
         try
            {
            overwritingRegistryAccess = RegistryAccessFactory.GetLocalRegistryAccess( false );

            // The old names are read before the key is opened for writing: under Mono, closing a
            // second handle to the same key leaves the first one unusable.
            string[] oldValueNames = overwritingRegistryAccess.GetValueNames( Registry.CurrentUser, UserAssembliesKey );

            key = Registry.CurrentUser.CreateSubKey( UserAssembliesKey );

            // All old values are deleted first so removed entries disappear, then the list is
            // written back in order.
            foreach (string valueName in oldValueNames)
               {
               key.DeleteValue( valueName );
               }

            int n = 0;
            foreach (string value in this)
               {
               // Names are renumbered from zero on each save, e.g. three paths become
               // AssemblyPath_0, AssemblyPath_1 and AssemblyPath_2; iterating this uses the
               // snapshot enumerator.
               key.SetValue( string.Format( "AssemblyPath_{0}", n++ ), value, RegistryValueKind.String );
               }

            key.Close();
            key = null;

            overwritingRegistryAccess.Dispose();
            overwritingRegistryAccess = null;
            }
         catch (ArgumentException)
            {
            }
         catch (FormatException)
            {
            }
         catch (InvalidOperationException)
            {
            }
         catch (System.IO.IOException)
            {
            }
         catch (NotSupportedException)
            {
            }
         catch (System.Security.SecurityException)
            {
            }
         catch (TypeInitializationException)
            {
            }
         catch (UnauthorizedAccessException)
            {
            }
         finally
            {
            try
               {
               if (key != null)
                  {
                  try
                     {
                     key.Close();
                     }
                  catch (Exception)
                     {
                     }
                  }
               }
            finally
               {
               if (overwritingRegistryAccess != null)
                  {
                  try
                     {
                     overwritingRegistryAccess.Dispose();
                     }
                  catch (Exception)
                     {
                     }
                  }
               }
            }
         }
      }

   /// <summary>
   /// Returns an enumerator over a copy made under the lock, so other threads may change the list
   /// while it is being enumerated.
   /// </summary>
   System.Collections.Generic.IEnumerator<string> IEnumerable<string>.GetEnumerator()
      {
      lock (m_Lock)
         {
         ArrayList<string> arr = new ArrayList<string>( m_QuickStringList.Count );
         arr.AddAll( m_QuickStringList );
         return arr.GetEnumerator();
         }
      }

   /// <summary>
   /// The non-generic form delegates to the generic snapshot enumerator.
   /// </summary>
   public System.Collections.IEnumerator GetEnumerator()
      {
      return ((IEnumerable<string>)this).GetEnumerator();
      }

   const string UserAssembliesKey = "Software\\ZalriLio\\Exception Hunter\\User Assemblies";

   readonly System.Collections.Generic.IList<String> m_QuickStringList;
   readonly C5.ICollection<String> m_QuickStringCollection;
   bool m_AlreadyUpdatingRegistry;
   readonly object m_Lock = new object();
   }
