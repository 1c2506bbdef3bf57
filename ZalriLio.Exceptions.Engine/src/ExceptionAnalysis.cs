/*
 * Runs an analysis across methods over a worklist of signatures, where each signature is a method
 * together with abstract instance and parameter values. RunAnalysis processes queued signatures
 * until none remain, and results are read back through m_helperCache. While that happens, the
 * nested providers answer callee lookups, queue callees that have no exception information yet,
 * and record each caller in m_methodsToCallers so that MarkDependentSignatures can walk back to
 * dependent signatures. Messages are grouped per method and handed to the message target after the
 * queue drains. The per-run maps exist only between Initialize and Reset, which RunAnalysis
 * brackets in try/finally.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Exceptions.Strings;

/// <summary>
///    Performs a general analysis.
/// </summary>
internal sealed partial class ExceptionAnalysis : ZalriLio.Exceptions.Analysis.IMessageSource, ZalriLio.Exceptions.Analysis.IMessageTarget
{
  /// <summary>
  ///    For type information.
  /// </summary>
  private readonly ITypeSystem m_typeInfo;

  /// <summary>
  /// Signatures still waiting to be processed; RunAnalysis loops until it is empty, and
  /// CurrentMethod reports the method at its head.
  /// </summary>
  private readonly SignatureWorklist m_messageQueue = new SignatureWorklist();
  private IMethodProvider2 m_helperCache;
  private ZalriLio.Exceptions.Analysis.IMessageTarget m_messageTarget;
  private ZalriLio.Exceptions.Engine.IOptions m_options;
  private ICallObserver m_observer;
  /// <summary>
  /// Maps each callee signature to the signatures that looked it up, and is filled by
  /// AnalysisMethodProvider. It is null outside a run, so MarkDependentSignatures and the provider
  /// lookups need Initialize first.
  /// </summary>
  private Dictionary<IMethodSignature, List<IMethodSignature>> m_methodsToCallers;
  /// <summary>
  /// The signature that AddMessage files messages under and that the providers record as the
  /// caller.
  /// </summary>
  private IMethodSignature m_currentSignature;
  /// <summary>
  /// Messages collected during a run, keyed by the method of the signature active when each was
  /// added. ReportMessages reads it and Reset drops it.
  /// </summary>
  private Dictionary<IMethodReference, List<ZalriLio.Exceptions.Analysis.IMessage>> m_messages;

  public ExceptionAnalysis(ITypeSystem typeInfo)
  {
    m_typeInfo = typeInfo;
    m_helperCache = new IMethodProvider2(m_typeInfo);
  }

  internal IMethodReference CurrentMethod
  {
    get
    {
      if (m_messageQueue == null)
      {
        return null;
      }

      if (m_messageQueue.Count == 0)
      {
        return null;
      }

      return m_messageQueue.Peek().MethodBase;
    }
  }

  public ZalriLio.Exceptions.Engine.IOptions Options
  {
    get
    {
      return m_options;
    }

    set
    {
      m_options = value;
    }
  }

  internal IMethodProvider2 Analyzer
  {
    get
    {
      return m_helperCache;
    }

    set
    {
      // Every lookup and filter call here and in the nested providers goes through this object, so
      // null is refused.
      if (value == null)
      {
        throw new ArgumentNullException("value");
      }

      this.m_helperCache = value;
    }
  }

  public ICallObserver Observer
  {
    get
    {
      return m_observer;
    }

    set
    {
      m_observer = value;
    }
  }

  /// <summary>
  /// With null parameter values, the signature falls back to the values from AnalysisParameters;
  /// otherwise the given values are copied into a list.
  /// </summary>
  internal void EnqueueSignature(IMethodReference method, IValueSet instance, IEnumerable<IValueSet> paramValues)
  {
    List<IValueSet> parameters;
    if (paramValues == null)
    {
      parameters = AnalysisParameters(method);
    }
    else
    {
      parameters = new List<IValueSet>(paramValues);
    }

    IMethodSignature sig = IMethodSignature.Create(method, instance, parameters, m_typeInfo);
    this.m_messageQueue.AddMethodToProcess(sig);
  }

  /// <summary>
  /// Walks the caller graph breadth-first from sig and from every still-queued signature, calling
  /// EnsureReturnValues on each one reached, the seeds included. For example, with B queued and the
  /// map holding B→[A] and A→[Main], it visits B, A and Main. The queuedMethods set keeps each
  /// signature to one visit even when calls are mutually recursive.
  /// </summary>
  internal void MarkDependentSignatures(IMethodSignature sig)
  {
    Queue<IMethodSignature> queueMethods = new Queue<IMethodSignature>();
    var queuedMethods = new Dictionary<IMethodSignature, bool>();

    if (sig != null)
    {
      queueMethods.Enqueue(sig);
      queuedMethods[sig] = true;
    }

    foreach (IMethodSignature newPass in this.m_messageQueue)
    {
      queueMethods.Enqueue(newPass);
      queuedMethods[newPass] = true;
    }

    {
      while (queueMethods.Count > 0)
      {
        IMethodSignature s = queueMethods.Dequeue();
        if (m_methodsToCallers.TryGetValue(s, out List<IMethodSignature> callers))
        {
          foreach (IMethodSignature caller in callers)
          {
            if (!queuedMethods.ContainsKey(caller))
            {
              queueMethods.Enqueue(caller);
              queuedMethods[caller] = true;
            }
          }
        }

        m_helperCache.EnsureReturnValues(s);
      }
    }
  }

  /// <summary>
  /// Options are defaulted only when none were set, so options supplied by the caller survive every
  /// run.
  /// </summary>
  internal void Initialize()
  {
    if (m_options == null)
    {
      m_options = new EngineOptions();
    }

    m_methodsToCallers = new Dictionary<IMethodSignature, List<IMethodSignature>>();
    m_messages = new Dictionary<IMethodReference, List<ZalriLio.Exceptions.Analysis.IMessage>>();
  }

  internal void Reset()
  {
    m_messageQueue.Clear();
    m_methodsToCallers = null;
    m_currentSignature = null;
    m_messages = null;
    m_flows = null;
    m_unpropagated = null;
  }

  /// <summary>
  /// The finally block runs Reset even when processing or reporting throws, so no caller map,
  /// messages or queued signatures carry into the next run.
  /// </summary>
  internal void RunAnalysis()
  {
    try
    {
      this.Initialize();
      while (m_messageQueue.Count > 0)
      {
        ProcessNextMessage();
      }

      this.ReportMessages();
    }
    finally
    {
      this.Reset();
    }
  }

  /// <summary>
  /// Rebuilds each warning or error with a description, taken from the message or else formatted
  /// from its type and data. A message without a source gets the method it was filed under.
  /// Messages that are neither warnings nor errors pass through unchanged, and with no target
  /// nothing is reported.
  /// </summary>
  internal void ReportMessages()
  {
    if (m_messageTarget == null)
    {
      return;
    }

    foreach (IMethodReference method in m_messages.Keys)
    {
      foreach (ZalriLio.Exceptions.Analysis.IMessage message in this.m_messages[method])
      {
        String msgDescription =

          // is there a description at all already?
          message.Description ??

          // no, generate it from the original type and data
          // for a warning
          (message is ZalriLio.Exceptions.Analysis.IWarning w
            ? EngineSession.FormatEngineWarning(w.WarningType, w.MessageInformation)

            // or if it's an error
            : message is ZalriLio.Exceptions.Analysis.IError iError ? EngineSession.FormatEngineError(iError.ErrorType, iError.MessageInformation) : null);

        object msgSource = message.MessageSource ?? method;
        ZalriLio.Exceptions.Analysis.IMessage msg = message;

        if (message is ZalriLio.Exceptions.Analysis.IWarning warningMessage)
        {
          msg =
          new EngineWarningMessage(msgDescription, message.MessageInformation, msgSource, warningMessage.TimeStamp, warningMessage.WarningType);
        }
        else if (message is ZalriLio.Exceptions.Analysis.IError ierr)
        {
          msg =
          new ErrorMessage(msgDescription, message.MessageInformation, msgSource, ierr.TimeStamp, ierr.ErrorType);
        }

        if (m_messageTarget != null)
        {
          m_messageTarget.AddMessage(msg);
        }
      }
    }
  }

  /// <summary>
  /// Cached exception information is returned directly. Otherwise the method is queued with its
  /// analysis instance and parameters, a full run is made, and the lookup is tried again; on
  /// success the result comes from a fresh call that repeats the lookup. If there is still nothing,
  /// a method recorded in ExceptionCache yields an empty array, and any other method raises
  /// InvalidOperationException.
  /// </summary>
  public IEnumerable<ExceptionValue> GetExceptionsForMethod(IMethodReference method)
  {
    IValueSet instance = AnalysisInstance(method);
    IList<IValueSet> parameters = AnalysisParameters(method);

    IEnumerable<ExceptionValue> retval =
    m_helperCache.GetReturnInformationForMethod(method, instance, parameters).Exceptions;
    if (retval != null)
    {
      return retval;
    }

    // we don't have information about exceptions, so symbolically execute it to find out
    EnqueueSignature(method, instance, parameters);
    this.RunAnalysis();
    retval = m_helperCache.GetReturnInformationForMethod(method, instance, parameters).Exceptions;
    if (retval != null)
    {
      return GetExceptionsForMethod(method);
    }

    if (ExceptionCache.GetInstance().IsRecorded(method))
    {
      return new ExceptionValue[0];
    }

    throw new InvalidOperationException(ExceptionMessages.a());
  }
    
    /// <summary>
    ///    Gets the returned values for the given method, possibly analysing it.
    /// </summary>
    /// <param name="method">The (virtual) method to get return information for.</param>
    /// <returns><see cref="IValueSet"/> of the method's option return values if all returns are ok</returns>
    public IValueSet GetReturnValueForMethod(IMethodReference method)
  {
    // we don't have information about the call, so analyse it
    IValueSet instance = AnalysisInstance(method);
    IList<IValueSet> parameters = AnalysisParameters(method);

    // Follows the same look-up, analyse, look-up-again pattern as GetExceptionsForMethod, but with
    // no empty fallback: missing return values after the run raise InvalidOperationException.
    IValueSet retval = m_helperCache.GetReturnInformationForMethod(method, instance, parameters).ReturnValues;
    if (retval != null)
    {
      return retval;
    }

    this.EnqueueSignature(method, instance, parameters);
    this.RunAnalysis();
    retval = m_helperCache.GetReturnInformationForMethod(method, instance, parameters).ReturnValues;
    if (retval != null)
    {
      return retval;
    }

    throw new InvalidOperationException(ExceptionMessages.bk());
  }

  public void SetMessageDelegate(ZalriLio.Exceptions.Analysis.IMessageTarget messageTarget)
  {
    m_messageTarget = messageTarget;
  }

  /// <summary>
  /// Files the message under the method of the signature being processed; with no current signature
  /// it raises InvalidOperationException.
  /// </summary>
  public void AddMessage(ZalriLio.Exceptions.Analysis.IMessage message)
  {
    if (m_currentSignature == null)
    {
      throw new InvalidOperationException(ExceptionMessages.s());
    }

    if (!m_messages.TryGetValue(m_currentSignature.MethodBase, out List<ZalriLio.Exceptions.Analysis.IMessage> analysisMessages))
    {
      analysisMessages = m_messages[m_currentSignature.MethodBase] =
        new List<ZalriLio.Exceptions.Analysis.IMessage>();
    }

    analysisMessages.Add(message);
  }

  public void SetMethodFilter(ZalriLio.Exceptions.Engine.IMethodFilter filter, int priority)
  {
    // Filters are kept in the helper cache, so they affect every later lookup made by both nested
    // providers.
    m_helperCache.AddCustomFilter(filter, priority);
  }

  #region Nested type: AnalysisMethodProvider

  /// <summary>
  /// Forwards to m_helperCache, read at call time, so a provider set through Analyzer takes effect
  /// at once; return-information lookups also feed the worklist and the caller map.
  /// </summary>
  private class AnalysisMethodProvider : IMethodProvider
  {
    private readonly ExceptionAnalysis m_analysis;

    public AnalysisMethodProvider(ExceptionAnalysis analysis)
    {
      this.m_analysis = analysis;
    }

    #region IMethodProvider Members

    public ZalriLio.Exceptions.Engine.MethodFilterResult FilterMethod(IMethodReference method)
    {
      return m_analysis.m_helperCache.FilterMethod(method);
    }

    public IType GetTypeForMethod(IMethodReference method)
    {
      return m_analysis.m_helperCache.GetTypeForMethod(method);
    }

    public IMethodReference GetOverrideForMethod(IMethodReference baseMethod, IType type)
    {
      return m_analysis.m_helperCache.GetOverrideForMethod(baseMethod, type);
    }

    public ICollection<IMethodReference> GetConcreteImplementationsForMethod(IMethodReference method)
    {
      return m_analysis.m_helperCache.GetConcreteImplementationsForMethod(method);
    }

    public ICollection<IMethodReference> GetConcreteImplementationsForInvokation(IMethodReference method, IValueSet targets, int maxOverrides)
    {
      return m_analysis.m_helperCache.GetConcreteImplementationsForInvokation(method, targets, maxOverrides);
    }

    /// <summary>
    /// Queues the callee when it has no exception information and the filter doesn't return
    /// DoNotProcess, then records the current signature as its caller. The filter result from the
    /// first check is reused for the caller-map decision. Example: while A is processed, a first
    /// lookup of unanalysed B queues B and sets the map entry for B to [A]; a repeat lookup from A
    /// adds nothing.
    /// </summary>
    public IReturnInformation GetReturnInformationForMethod(IMethodSignature sig)
    {
      IReturnInformation exceptions = m_analysis.m_helperCache.GetReturnInformationForMethod(sig);
      ZalriLio.Exceptions.Engine.MethodFilterResult filtered =
      ZalriLio.Exceptions.Engine.MethodFilterResult.Unknown;
      if (exceptions.Exceptions == null)
      {
        filtered = m_analysis.m_helperCache.FilterMethod(sig.MethodBase);
        if (filtered != ZalriLio.Exceptions.Engine.MethodFilterResult.DoNotProcess)
        {
          IValueSet retval = exceptions.ReturnValues;
          m_analysis.m_messageQueue.AddMethodToProcess(sig);
          m_analysis.m_calleesPending = true;
        }
      }

      // A callee filtered with DoNotProcess gets no caller list, so MarkDependentSignatures never
      // walks through it.
      if (!m_analysis.m_methodsToCallers.TryGetValue(sig, out List<IMethodSignature> callers))
      {
        if (filtered == ZalriLio.Exceptions.Engine.MethodFilterResult.Unknown)
        {
          filtered = m_analysis.m_helperCache.FilterMethod(sig.MethodBase);
        }

        if (filtered != ZalriLio.Exceptions.Engine.MethodFilterResult.DoNotProcess)
        {
          callers = m_analysis.m_methodsToCallers[sig] = new List<IMethodSignature>();
        }
      }

      if (callers != null && !callers.Contains(this.m_analysis.m_currentSignature))
      {
        callers.Add(this.m_analysis.m_currentSignature);
      }

      return exceptions;
    }

    /// <summary>
    /// Goes through the signature overload so the worklist and caller bookkeeping apply here too.
    /// </summary>
    public IReturnInformation GetReturnInformationForMethod(IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters)
    {
      IMethodSignature sig = IMethodSignature.Create(method, instance, new List<IValueSet>(parameters), m_analysis.m_typeInfo);
      return this.GetReturnInformationForMethod(sig);
    }

    public IList<IMethodSignature> GetMethodsCalledByMethod(IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters)
    {
      return m_analysis.m_helperCache.GetMethodsCalledByMethod(method, instance, parameters);
    }

    public IList<IMethodSignature> GetMethodsCalledByMethod(IMethodSignature signature)
    {
      return m_analysis.m_helperCache.GetMethodsCalledByMethod(signature);
    }

    #endregion
  }

  #endregion

  #region Nested type: ObservingMethodProvider

  /// <summary>
  /// Tells the observer about every return-information lookup as a call from the current signature
  /// to the callee, before the lookup runs; all other members forward unchanged.
  /// </summary>
  private class ObservingMethodProvider : IMethodProvider
  {
    private readonly ExceptionAnalysis m_analysis;
    private readonly AnalysisMethodProvider m_methodProvider;

    public ObservingMethodProvider(ExceptionAnalysis analysis)
    {
      this.m_analysis = analysis;
      this.m_methodProvider = new AnalysisMethodProvider(analysis);
    }

    #region IMethodProvider Members

    public IType GetTypeForMethod(IMethodReference method)
    {
      return m_methodProvider.GetTypeForMethod(method);
    }

    public IMethodReference GetOverrideForMethod(IMethodReference baseMethod, IType type)
    {
      return m_methodProvider.GetOverrideForMethod(baseMethod, type);
    }

    public ICollection<IMethodReference> GetConcreteImplementationsForMethod(IMethodReference method)
    {
      return m_methodProvider.GetConcreteImplementationsForMethod(method);
    }

    public ICollection<IMethodReference> GetConcreteImplementationsForInvokation(IMethodReference method, IValueSet targets, int maxOverrides)
    {
      return m_methodProvider.GetConcreteImplementationsForInvokation(method, targets, maxOverrides);
    }

    public IReturnInformation GetReturnInformationForMethod(IMethodSignature sig)
    {
      if (m_analysis.Observer != null)
      {
        m_analysis.Observer.Call(this.m_analysis.m_currentSignature, sig);
      }

      return m_methodProvider.GetReturnInformationForMethod(sig);
    }

    public IReturnInformation GetReturnInformationForMethod(IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters)
    {
      IMethodSignature sig = IMethodSignature.Create(method, instance, new List<IValueSet>(parameters), m_analysis.m_typeInfo);
      return this.GetReturnInformationForMethod(sig);
    }

    public IList<IMethodSignature> GetMethodsCalledByMethod(IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters)
    {
      return m_methodProvider.GetMethodsCalledByMethod(method, instance, parameters);
    }

    public IList<IMethodSignature> GetMethodsCalledByMethod(IMethodSignature signature)
    {
      return m_methodProvider.GetMethodsCalledByMethod(signature);
    }

    public ZalriLio.Exceptions.Engine.MethodFilterResult FilterMethod(IMethodReference method)
    {
      return m_methodProvider.FilterMethod(method);
    }

    #endregion
  }

  #endregion
}
