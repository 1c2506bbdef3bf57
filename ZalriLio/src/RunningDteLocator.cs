/*
 * Finds running DTE automation objects through the Windows running object table. GetRunningObjects
 * maps each registered moniker's display name to its object. It skips entries that fail and
 * returns an empty map on non-NT platforms or when the table can't be read. FindDteInstances keeps
 * names with the DTE prefix and the requested version text and wraps those objects that are
 * DteApplication instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

static class RunningDteLocator
   {
   [DllImport( "ole32.dll" )]
   private static extern int GetRunningObjectTable( int reserved, out UCOMIRunningObjectTable prot );

   [DllImport( "ole32.dll" )]
   private static extern int CreateBindCtx( int reserved, out UCOMIBindCtx ppbc );

   private static IDictionary<string, object> GetRunningObjects()
      {
      IDictionary<string, object> result = new Dictionary<string, object>();

      // The running-object table is a Windows (ole32) service; elsewhere there are no running copies.
      if (Environment.OSVersion.Platform != PlatformID.Win32NT)
         {
         return result;
         }

      try
         {
         UCOMIRunningObjectTable rot;
         UCOMIEnumMoniker monikerEnumerator;
         UCOMIMoniker[] monikers = new UCOMIMoniker[1];

         GetRunningObjectTable( 0, out rot );
         if (rot != null)
            {
            rot.EnumRunning( out monikerEnumerator );
            monikerEnumerator.Reset();

            int numberOfMonikersFetched;

            // Next returns 0 (S_OK) while it fetched the one requested moniker; any other result
            // ends the loop.
            while (monikerEnumerator.Next( 1, monikers, out numberOfMonikersFetched ) == 0)
               {
               // Failures on one moniker are caught here so the remaining entries are still
               // enumerated.
               try
                  {
                  UCOMIBindCtx bindCtx;
                  CreateBindCtx( 0, out bindCtx );

                  string displayName;
                  monikers[0].GetDisplayName( bindCtx, null, out displayName );

                  object runningObjectVal;
                  rot.GetObject( monikers[0], out runningObjectVal );

                  // Indexer assignment keeps the last object when two monikers share a display
                  // name.
                  result[displayName] = runningObjectVal;
                  }
               catch (COMException)
                  {
                  }
               catch (SEHException)
                  {
                  }
               }
            }
         }
      catch (COMException)
         {
         }
      catch (SEHException)
         {
         }

      return result;
      }

   public static IList<DteInstance> FindDteInstances( int major, int minor )
      {
      IList<DteInstance> result = new List<DteInstance>();
      IDictionary<string, object> runningObjects = GetRunningObjects();
      // For example major 8 and minor 0 give "8.0", which may appear anywhere in the display name
      // once the prefix matches.
      string matcher = string.Format( "{0}.{1}", major, minor );

      foreach (string name in runningObjects.Keys)
         {
         if (name.StartsWith( "!VisualStudio.DTE", false, CultureInfo.CurrentUICulture ) &&
             name.IndexOf( matcher ) >= 0)
            {
            // Objects that do not cast to DteApplication are skipped.
            DteApplication dte = runningObjects[name] as DteApplication;
            if (dte != null)
               {
               result.Add( new DteInstance( name, dte ) );
               }
            }
         }

      return result;
      }
   }
