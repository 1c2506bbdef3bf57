using System;

/// <summary>
/// Raised when the mouse moves onto an option (null when it leaves them), so its description can be shown.
/// </summary>
internal class OptionHotTrackEventArgs : EventArgs
{
   public OptionHotTrackEventArgs( IOptionValue option )
      {
      m_Option = option;
      }

   public IOptionValue Option
      {
      get
         {
         return m_Option;
         }
      }

   readonly IOptionValue m_Option;
}
