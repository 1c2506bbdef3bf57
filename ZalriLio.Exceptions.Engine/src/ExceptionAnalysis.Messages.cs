using System;
using System.Collections.Generic;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Analysis;

internal sealed partial class ExceptionAnalysis
{
  /// <summary>
  /// The analysis of each method met during a run; a method analysed again (with other values,
  /// or because a callee's results changed) keeps its code model.
  /// </summary>
  private Dictionary<IMethodReference, SequenceFlowAnalysis> m_flows;

  /// <summary>
  /// Set while a signature is analysed when a callee it looked up had no results yet (and was
  /// queued): its results are then provisional.
  /// </summary>
  private bool m_calleesPending;

  /// <summary>
  /// Signatures whose results changed while they were provisional: their callers are still to
  /// be told.
  /// </summary>
  private Dictionary<IMethodSignature, bool> m_unpropagated;

  /// <summary>
  /// The value the this pointer has when a method is analysed on its own: any object of the
  /// declaring type, never null. A static method has none.
  /// </summary>
  internal IValueSet AnalysisInstance(IMethodReference method)
  {
    if (CallHelper.IsStatic(method) || method.MemberOf == null)
    {
      return null;
    }

    return new TypeVariable(method.MemberOf).CreateValue();
  }

  /// <summary>
  /// The values the parameters have when a method is analysed on its own: any value of each
  /// parameter's type.
  /// </summary>
  internal List<IValueSet> AnalysisParameters(IMethodReference method)
  {
    List<IValueSet> parameters = new List<IValueSet>();
    if (method.Parameters == null)
    {
      return parameters;
    }

    foreach (IVariable parameter in method.Parameters)
    {
      IValueSet value = parameter.LoadDefaultValue(m_typeInfo);
      if (value == null)
      {
        value = ObjectValueSet.UnknownValue(parameter.BaseType);
      }

      parameters.Add(value);
    }

    return parameters;
  }

  /// <summary>
  /// Analyses the next queued signature and stores its results. When they differ from what was
  /// known before, the signatures that used them are queued again (once no callee's results are
  /// missing). A method that cannot be analysed gets an error message; unless the options make
  /// such errors non-fatal, the failure ends the run. Returns whether signatures are still queued.
  /// </summary>
  internal bool ProcessNextMessage()
  {
    if (m_messageQueue.Count == 0)
    {
      return false;
    }

    if (m_methodsToCallers == null)
    {
      Initialize();
    }

    IMethodSignature sig = m_messageQueue.Dequeue();
    m_currentSignature = sig;
    if (m_observer != null)
    {
      m_observer.WillAnalyse(sig);
    }

    IReturnInformation before = m_helperCache.GetReturnInformationForMethod(sig);
    m_calleesPending = false;
    List<ExceptionValue> exceptions;
    IValueSet returnValues = null;
    IList<IValueSet> byReference = null;
    IEnumerable<IMethodSignature> called = null;

    IMethodReference method = sig.MethodBase;
    IMethodImplementation implementation = method as IMethodImplementation;
    try
    {
      if (implementation == null || !implementation.HasImplementation)
      {
        // Nothing to run: an abstract or interface method, or one whose body is not loaded.
        exceptions = new List<ExceptionValue>();
      }
      else
      {
        SequenceFlowAnalysis flow = FlowFor(method);
        flow.Options = m_options;
        flow.SetMessageDelegate(this);
        flow.Clear();
        flow.SetInstance(sig.GetOwnerValue());
        flow.SetParameters(sig.GetArgumentValues());
        flow.AnalyseAll();

        exceptions = new List<ExceptionValue>(flow.Exceptions);
        returnValues = flow.ReturnValues;
        byReference = flow.ValuesReturnedByReference;
        called = flow.CalledSignatures;
      }
    }
    catch (Exception e)
    {
      if (e is OutOfMemoryException || e is StackOverflowException || e is System.Threading.ThreadAbortException)
      {
        throw;
      }

      if (e is AlgorithmNotUnderstoodException || e is AlgorithmTooComplexException || e is SequenceNumberNotFoundException
          || e is DuplicateSequenceNumberException || e is InvalidOperationException || e is ArgumentException)
      {
        AddMessage(new ErrorMessage(null, new object[] { method.Name, method.MemberOf == null ? null : method.MemberOf.Name, e.Message }, method, EngineError.CouldNotAnalyseMethod));
      }
      else
      {
        AddMessage(new ErrorMessage(null, new object[] { e.Message }, method, EngineError.UnexpectedException));
      }

      if (m_options == null || !m_options.MethodErrorsAreNonFatal)
      {
        throw;
      }

      exceptions = new List<ExceptionValue>();
    }

    bool changed = before.Exceptions == null
      || !SameExceptions(before.Exceptions, exceptions)
      || !SameValues(before.ReturnValues, returnValues);

    m_helperCache.SetExceptions(sig, exceptions);
    m_helperCache.SetReturnValues(sig, returnValues);
    m_helperCache.SetValuesReturnedByReference(sig, byReference);
    m_helperCache.SetCalledMethods(sig, called);

    // Provisional results are kept (a recursive callee reads them) but not handed on: the
    // pending callees queue this signature again once they have results, and the change is
    // handed on then.
    if (m_unpropagated == null)
    {
      m_unpropagated = new Dictionary<IMethodSignature, bool>();
    }

    bool held = m_unpropagated.Remove(sig);
    if (m_calleesPending)
    {
      if (changed || held)
      {
        m_unpropagated[sig] = true;
      }
    }
    else if (changed || held)
    {
      List<IMethodSignature> callers;
      if (m_methodsToCallers.TryGetValue(sig, out callers))
      {
        foreach (IMethodSignature caller in callers)
        {
          // A recursive method is its own caller: it sees its new results on another pass.
          m_messageQueue.AddMethodToProcess(caller);
        }
      }
    }

    return m_messageQueue.Count > 0;
  }

  private SequenceFlowAnalysis FlowFor(IMethodReference method)
  {
    if (m_flows == null)
    {
      m_flows = new Dictionary<IMethodReference, SequenceFlowAnalysis>();
    }

    SequenceFlowAnalysis flow;
    if (!m_flows.TryGetValue(method, out flow))
    {
      flow = m_flows[method] = new SequenceFlowAnalysis(method, m_typeInfo, new ObservingMethodProvider(this));
    }

    return flow;
  }

  private static bool SameExceptions(IEnumerable<ExceptionValue> left, IEnumerable<ExceptionValue> right)
  {
    List<ExceptionValue> leftList = new List<ExceptionValue>(left);
    List<ExceptionValue> rightList = new List<ExceptionValue>(right);
    if (leftList.Count != rightList.Count)
    {
      return false;
    }

    foreach (ExceptionValue exception in leftList)
    {
      if (!rightList.Contains(exception))
      {
        return false;
      }
    }

    return true;
  }

  private static bool SameValues(IValueSet left, IValueSet right)
  {
    if (left == null || right == null)
    {
      return left == right;
    }

    return left.ValuesEqualTo(right);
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
