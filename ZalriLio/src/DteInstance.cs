/// <summary>
/// Holds a running-object name together with the DteApplication found under it; both are set once
/// by the internal constructor and are only read afterwards.
/// </summary>
class DteInstance
   {
   internal DteInstance( string runningObjectName, DteApplication visualStudioDTEInstance )
      {
      m_RunningObjectName = runningObjectName;
      m_Dte = visualStudioDTEInstance;
      }

   public string RunningObjectName
      {
      get
         {
         return m_RunningObjectName;
         }
      }

   public DteApplication GetDte()
      {
      return m_Dte;
      }

   string m_RunningObjectName;
   DteApplication m_Dte;
   }
