/*
 * Runs an update check through the update client; if access is denied it tells the user
 * administrator rights are needed, and other exceptions propagate.
 */
using System.Windows.Forms;

static class UpdateChecker
   {
   public static void CheckForUpdates()
      {
      try
         {
         ZalriLio.Update.Client client = new ZalriLio.Update.Client();
         client.CheckForUpdates(
            "Exception Hunter",
            "Exception Hunter",
            1,
            1,
            0 );
         }
      catch (System.UnauthorizedAccessException)
         {
         MessageBox.Show( "You must be an Administrator in order to use this feature", "Exception Hunter" );
         }
      }
   }
