using System.Collections.Generic;
using ZalriLio.Exceptions.Analysis;

internal sealed partial class SequenceFlowAnalysis
{
  private IMethodSignature m_signature;
  private IValueSet m_signatureInstance;
  private IList<IValueSet> m_signatureParameters;

  /// <summary>
  /// The value of the this pointer the method is analysed with (null: any object of its type).
  /// </summary>
  public void SetInstance(IValueSet instance)
  {
    m_methodInstance = instance;
  }

  /// <summary>
  /// The signature analysed: the method with the instance and parameter values it was given.
  /// </summary>
  public IMethodSignature MethodSignature
  {
    get
    {
      if (m_signature == null || m_signatureInstance != m_methodInstance || m_signatureParameters != m_methodParameters)
      {
        m_signature = IMethodSignature.Create(m_method, m_methodInstance, m_methodParameters, m_typeInformation);
        m_signatureInstance = m_methodInstance;
        m_signatureParameters = m_methodParameters;
      }

      return m_signature;
    }
  }

  /// <summary>
  /// Runs the analysis of the whole method from its first point: the parameters hold the values
  /// given with SetParameters (any value of their type otherwise) and the this pointer the value
  /// given with SetInstance. A failure clears all results.
  /// </summary>
  public bool AnalyseAll()
  {
    try
    {
      if (!m_sequenceInitialised)
      {
        EnsureSequenceList();
      }

      Initialise();

      AnalysisState entry = new AnalysisState(m_typeInformation, m_method.ReturnType);
      entry.SetMessageReceiver(this);

      m_inputParameters = null;
      m_inputParameterValues = new List<IValueSet>();
      int index = 0;
      if (m_method.Parameters != null)
      {
        foreach (IVariable parameter in m_method.Parameters)
        {
          IValueSet value = null;
          if (m_methodParameters != null && index < m_methodParameters.Count)
          {
            value = m_methodParameters[index];
          }

          ReferenceTypeModel byReference = parameter.BaseType as ReferenceTypeModel;
          if (byReference != null)
          {
            // A by-reference parameter points to a variable of the caller's, here one that holds
            // any value of its type; what it holds at a return goes back to the caller.
            IVariable target = new LocalVariable(byReference.ReferenceTo);
            entry.Store(target, target.LoadDefaultValue(m_typeInformation));
            ObjectValueSet address = CallHelper.AddressOf(target);
            address.BaseType = byReference;
            value = address;
            if (m_inputParameters == null)
            {
              m_inputParameters = new List<IVariable>();
            }

            m_inputParameters.Add(target);
          }

          if (value != null)
          {
            entry.Store(parameter, value);
          }

          m_inputParameterValues.Add(value);

          index++;
        }
      }

      EntryNode entryNode = GetCodePoint(FirstSequenceNumber) as EntryNode;
      if (m_methodInstance != null && entryNode != null && entryNode.ThisVariable != null)
      {
        entry.Store(entryNode.ThisVariable, m_methodInstance);
      }

      m_methodsToAnalyze.Enqueue(new PendingSequence(FirstSequenceNumber, entry, new ExceptionFlowState(this)));
      ProcessQueue();
      return true;
    }
    catch
    {
      Clear();
      throw;
    }
    finally
    {
      m_methodsToAnalyze = null;
      m_activeState = null;
      m_activeControlState = null;
    }
  }

  /// <summary>
  /// The values left in the by-reference parameters at the points that return, combined per
  /// parameter; null when the method has no such parameter or never returns.
  /// </summary>
  public IList<IValueSet> ValuesReturnedByReference
  {
    get
    {
      if (m_returnsAtPosition == null)
      {
        AnalyseAll();
      }

      List<IValueSet> values = null;
      foreach (int sequenceNumber in m_returnsAtPosition.Keys)
      {
        SequenceState info = GetSequenceState(sequenceNumber);
        if (info == null || info.followUpControlState.ParametersThrownWithByRef == null)
        {
          continue;
        }

        IList<IValueSet> returned = info.followUpControlState.ParametersThrownWithByRef;
        if (values == null)
        {
          values = new List<IValueSet>();
          foreach (IValueSet value in returned)
          {
            values.Add(value.Clone());
          }
        }
        else
        {
          for (int i = 0; i < values.Count && i < returned.Count; i++)
          {
            values[i].CombineWith(returned[i], m_typeInformation);
          }
        }
      }

      return values;
    }
  }

  /// <summary>
  /// The signatures the method's calls reached in the last analysis.
  /// </summary>
  public IList<IMethodSignature> CalledSignatures
  {
    get
    {
      List<IMethodSignature> called = new List<IMethodSignature>();
      if (m_potentialMethodCalls == null)
      {
        return called;
      }

      foreach (IEnumerable<IMethodSignature> signatures in m_potentialMethodCalls.Values)
      {
        if (signatures == null)
        {
          continue;
        }

        foreach (IMethodSignature signature in signatures)
        {
          if (!called.Contains(signature))
          {
            called.Add(signature);
          }
        }
      }

      return called;
    }
  }

  public string DescriptionForWarning(EngineWarning warning, params object[] information)
  {
    return EngineSession.FormatEngineWarning(warning, information);
  }

  public string DescriptionForError(EngineError error, params object[] information)
  {
    return EngineSession.FormatEngineError(error, information);
  }
}
