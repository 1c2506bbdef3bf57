using System.Windows.Forms;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// Shows the Options dialog for a session's analysis options.
/// </summary>
internal static class AnalysisOptionsDialog
{
   public static AnalysisOptionsComponent CreateComponent( IEngineSession session )
      {
      AnalysisOptionsComponent component = new AnalysisOptionsComponent();
      LoadOptions( session.AnalysisOptions, component );
      return component;
      }

   public static void LoadOptions( IOptions options, AnalysisOptionsComponent component )
      {
      component.LoadFrom( options );
      }

   /// <summary>
   /// Shows the dialog with the session's current options. OK writes the edited values back to the
   /// session's options; Cancel leaves them as they were.
   /// </summary>
   public static bool ShowOptions( AnalysisOptionsComponent component, IEngineSession session, IWin32Window owner )
      {
      LoadOptions( session.AnalysisOptions, component );
      using (OptionsDialog dialog = new OptionsDialog( component ))
         {
         if (dialog.ShowDialog( owner ) != DialogResult.OK)
            {
            LoadOptions( session.AnalysisOptions, component );
            return false;
            }
         }
      component.ApplyTo( session.AnalysisOptions );
      return true;
      }
}
