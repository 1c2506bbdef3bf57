/*
 * Analyses one method's code points as a worklist data-flow over sequence numbers. Each point is
 * modelled with the data and control state it is reached with, and its successors are queued with
 * the resulting states until no work is pending. Points are kept sorted by sequence number for
 * binary search. A separate pass with a recording control state builds predecessor lists and the
 * set of called methods. Per-point states, together with the flags set through the
 * IMethodAnalysisContext members, later yield the thrown exceptions and the return values, which
 * stay cached until Clear. Warnings and errors are collected per point and sent to the message
 * target once the queue drains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Analysis;
using ZalriLio.Exceptions.Strings;

/// <summary>
/// This class analyses the code associated with <see cref="IMethodReference"/>s provided by the
/// associated information providers.
/// </summary>
/// <threadsafety static="true" instance="false"/>
internal sealed partial class SequenceFlowAnalysis : IMethodAnalysisContext, IMessageReceiver, IMessageSource
{
  public ZalriLio.Exceptions.Engine.IOptions Options { get; set; }
  private readonly IMethodReference m_method;
  private readonly IMethodImplementation m_controlFlow;
  private readonly ITypeSystem m_typeInformation;
  private readonly IMethodProvider m_methodProvider;
  private IMessageTarget m_messageTarget;
  /// <summary>
  /// Set by EnsureSequenceList; m_sequenceElements and m_currentPosition are only meaningful while
  /// it is true.
  /// </summary>
  private bool m_sequenceInitialised;
  private List<ICodePoint> m_sequenceElements;
  /// <summary>
  /// Holds the first point's sequence number, which FirstSequenceNumber returns, or -1 after a
  /// failed build.
  /// </summary>
  private int m_currentPosition;
  /// <summary>
  /// Keyed by a target sequence number; each list holds the code points that name that number as a
  /// successor, sorted by sequence number.
  /// </summary>
  private Dictionary<int, List<ICodePoint>> m_knownFollowingSequence;
  /// <summary>
  /// For each method called in the code, the points that call it, recorded during the predecessor
  /// pass.
  /// </summary>
  private Dictionary<IMethodReference, List<ICodePoint>> m_calledMethods;
  private IList<IValueSet> m_methodParameters;
  private IValueSet m_methodInstance;
  /// <summary>
  /// Per-point states of the current analysis; null means nothing has been analysed since Clear,
  /// which several members use to trigger AnalyseAll.
  /// </summary>
  private Dictionary<int, SequenceState> m_infoAtPosition;
  /// <summary>
  /// Points flagged through CanThrowException; Exceptions reads only their follow-up control
  /// states.
  /// </summary>
  private IDictionary<int, bool> m_exceptionsAtPosition;

  private List<ExceptionValue> m_thrownExceptions;
  private Dictionary<int, IEnumerable<IMethodSignature>> m_potentialMethodCalls;

  /// <summary>
  /// Points still to be modelled, each with the states it is reached with; null when no run or
  /// EnqueueSequence round is active.
  /// </summary>
  private Queue<PendingSequence> m_methodsToAnalyze;
  /// <summary>
  /// m_state is the stored data state entering the current point, which DataStateBefore exposes;
  /// m_activeState is the state handed to successors queued by that point.
  /// </summary>
  private AnalysisState m_state;
  private AnalysisState m_activeState;
  private ExceptionFlowState m_activeControlState;
  private int m_currentSequenceNumber;
  private ICodePoint m_currentPoint;

  /// <summary>
  /// Keyed by the point that raised the warning and then by warning type, so a repeated warning at
  /// one point keeps only its latest information.
  /// </summary>
  private Dictionary<int, Dictionary<EngineWarning, object[]>> m_allThrownWarnings;
  private Dictionary<int, Dictionary<EngineError, object[]>> m_allThrownErrors;
  /// <summary>
  /// Points flagged through CanReturn, whose follow-up control states feed ReturnValues.
  /// </summary>
  private Dictionary<int, bool> m_returnsAtPosition;

  private IValueSet m_returnValues;
  private List<IVariable> m_inputParameters;
  private List<IValueSet> m_inputParameterValues;

  /// <summary>
  /// Needs a non-null type system and provider and a method that is also an IMethodImplementation
  /// with a sequence; the sequence structure is built lazily on first use.
  /// </summary>
  public SequenceFlowAnalysis(
   IMethodReference method,
   ITypeSystem typeInformation,
   IMethodProvider methodProvider)
  {
    if (method == null)
    {
      throw new ArgumentNullException("method", ExceptionMessages.aZ());
    }

    if (typeInformation == null)
    {
      throw new ArgumentNullException("typeInformation", ExceptionMessages.ba());
    }

    if (methodProvider == null)
    {
      throw new ArgumentNullException("methodProvider", "");
    }

    m_controlFlow = method as IMethodImplementation;
    if (m_controlFlow == null || m_controlFlow.Sequence == null)
    {
      throw new ArgumentException(ExceptionMessages.aM(), "method");
    }

    m_method = method;
    m_methodProvider = methodProvider;
    m_typeInformation = typeInformation;
  }

  /// <summary>
  /// Clear drops the analysis results; the rest also drops the sorted points, predecessor lists and
  /// call sites, so they are rebuilt from the method on next use.
  /// </summary>
  public void ClearCaches()
  {
    Clear();
    if (!m_sequenceInitialised)
    {
      return;
    }

    m_sequenceInitialised = false;
    m_sequenceElements = null;
    m_knownFollowingSequence = null;
    m_calledMethods = null;
  }

  /// <summary>
  /// Returns true only when the list was built by this call. The first element's number is read
  /// before sorting, so FirstSequenceNumber is the first point in the sequence's own order, not the
  /// smallest number. Any failure, an empty sequence included, resets the fields so a later call
  /// retries.
  /// </summary>
  internal bool EnsureSequenceList()
  {
    if (m_sequenceInitialised)
    {
      return false;
    }

    try
    {
      m_sequenceElements = new List<ICodePoint>(m_controlFlow.Sequence);
      m_currentPosition = m_sequenceElements[0].SequenceNumber;

      // GetCodePoint's binary search relies on this ascending order.
      m_sequenceElements.Sort(delegate (ICodePoint a, ICodePoint b)
      {
        if (a.SequenceNumber > b.SequenceNumber)
        {
          return 1;
        }
        else if (a.SequenceNumber < b.SequenceNumber)
        {
          return -1;
        }
        else
        {
          return 0;
        }
      });

      m_sequenceInitialised = true;
    }
    catch
    {
      m_sequenceInitialised = false;
      m_sequenceElements = null;
      m_currentPosition = -1;
      throw;
    }

    return true;
  }

  /// <summary>
  /// Builds the predecessor lists in three passes. First it creates an empty list for each sequence
  /// number. Then it runs each point's ModelControlFlow with a recording state, which appends the
  /// point to the list of every successor it names. Finally it sorts the lists. All keys exist
  /// before the second pass, so forward jumps resolve. A failure leaves both maps null so that a
  /// later call retries.
  /// </summary>
  internal bool EnsurePredecessors()
  {
    if (m_knownFollowingSequence != null)
    {
      return false;
    }

    bool retVal;
    try
    {
      if (!m_sequenceInitialised)
      {
        EnsureSequenceList();
      }

      m_knownFollowingSequence = new Dictionary<int, List<ICodePoint>>();
      m_calledMethods = new Dictionary<IMethodReference, List<ICodePoint>>();

      foreach (ICodePoint point in m_controlFlow.Sequence)
      {
        if (m_knownFollowingSequence.ContainsKey(point.SequenceNumber))
        {
          // Two points sharing a number would make every lookup by number ambiguous, so the whole
          // pass fails.
          throw new DuplicateSequenceNumberException(ExceptionMessages.ac());
        }

        m_knownFollowingSequence.Add(point.SequenceNumber, new List<ICodePoint>());
      }

      foreach (ICodePoint point in m_controlFlow.Sequence)
      {
        // No data state is passed; this pass only collects the successors and call sites that each
        // point reports.
        point.ModelControlFlow(
         new PredecessorControlState(this, point),
         null);
      }

      foreach (List<ICodePoint> seqs in m_knownFollowingSequence.Values)
      {
        if (seqs.Count > 1)
        {
          seqs.Sort(delegate (ICodePoint a, ICodePoint b)
          {
            if (a.SequenceNumber > b.SequenceNumber)
            {
              return 1;
            }
            else if (a.SequenceNumber < b.SequenceNumber)
            {
              return -1;
            }
            else
            {
              return 0;
            }
          });
        }
      }

      retVal = true;
    }
    catch
    {
      m_knownFollowingSequence = null;
      m_calledMethods = null;
      throw;
    }

    return retVal;
  }

  public IMethodReference Method
  {
    get
    {
      return this.m_method;
    }
  }

  public IMethodImplementation ControlFlow
  {
    get
    {
      return m_controlFlow;
    }
  }

  public int FirstSequenceNumber
  {
    get
    {
      if (!m_sequenceInitialised)
      {
        EnsureSequenceList();
      }

      return m_currentPosition;
    }
  }

  /// <summary>
  /// Binary search over the sorted points. For numbers 0, 2, 5, 9 and a request for 5: lower 0 and
  /// position 3 give index 1; since 2 &lt; 5, lower becomes 2, and index 2 holds 5 and is returned.
  /// An unknown number raises SequenceNumberNotFoundException rather than returning null.
  /// </summary>
  public ICodePoint GetCodePoint(int sequenceNumber)
  {
    if (!m_sequenceInitialised)
    {
      EnsureSequenceList();
    }

    int position = m_sequenceElements.Count - 1;
    int lower = 0;
    while (position >= lower)
    {
      int index = (position + lower) >> 1;
      ICodePoint p = m_sequenceElements[index];
      if (p.SequenceNumber > sequenceNumber)
      {
        position = index - 1;
      }
      else if (p.SequenceNumber < sequenceNumber)
      {
        lower = index + 1;
      }
      else
      {
        return p;
      }
    }

    throw new SequenceNumberNotFoundException(string.Format(
      CultureInfo.InvariantCulture,
      ExceptionMessages.bL(),
      sequenceNumber));
  }

  /// <summary>
  /// Returns the stored list itself, not a copy; an unknown number raises
  /// SequenceNumberNotFoundException.
  /// </summary>
  public IEnumerable<ICodePoint> GetPredecessors(int sequenceNumber)
  {
    if (!m_sequenceInitialised)
    {
      EnsureSequenceList();
    }

    if (m_knownFollowingSequence == null)
    {
      EnsurePredecessors();
    }

    if (m_knownFollowingSequence.TryGetValue(sequenceNumber, out List<ICodePoint> codePoints))
    {
      return codePoints;
    }

    throw new SequenceNumberNotFoundException(string.Format(
    CultureInfo.InvariantCulture,
    ExceptionMessages.bR(),
    sequenceNumber));
  }

  public IEnumerable<IMethodReference> GetCallSiteMethods()
  {
    if (!m_sequenceInitialised)
    {
      EnsureSequenceList();
    }

    if (m_calledMethods == null)
    {
      EnsurePredecessors();
    }

    return m_calledMethods.Keys;
  }

  public void SetParameters(IEnumerable<IValueSet> values)
  {
    if (values == null)
    {
      m_methodParameters = null;
    }
    else
    {
      List<IValueSet> refVals = new List<IValueSet>(values);
      m_methodParameters = refVals;
    }
  }

  /// <summary>
  /// Drops results and pending work but keeps the sequence structure, which only ClearCaches
  /// resets.
  /// </summary>
  public void Clear()
  {
    m_infoAtPosition = null;
    m_exceptionsAtPosition = null;
    m_thrownExceptions = null;
    m_methodsToAnalyze = null;
    m_allThrownWarnings = null;
    m_allThrownErrors = null;
    m_returnsAtPosition = null;
    m_returnValues = null;
    m_inputParameterValues = null;
  }

  /// <summary>
  /// A first visit stores the incoming states; a repeat visit merges into the stored ones and may
  /// return early. The follow-up states are then rebuilt from the stored ones, and data flow is
  /// modelled into them. Control flow comes last, after the fields that the context members read
  /// have been set, so that successors are queued with the right state.
  /// </summary>
  private void AnalysePoint(int sequenceNumber, AnalysisState value, ExceptionFlowState control, bool force)
  {
    this.m_currentSequenceNumber = sequenceNumber;
    if (!m_infoAtPosition.TryGetValue(sequenceNumber, out SequenceState info) || info.dataState == null)
    {
      info = m_infoAtPosition[sequenceNumber] = new SequenceState();
      info.dataState = value;
      info.controlState = control;
    }
    else
    {
      // MergeFrom comes first in this condition, so it runs on every repeat visit regardless of
      // force.
      if (!info.dataState.MergeFrom(value, m_typeInformation) &&
          !info.controlState.IsEquivalentTo(control) &&
          !force)
      {
        // do not re-process
        return;
      }
    }

    if (info.followUpDataState == null)
    {
      // Created once per point from the entering state; later visits reuse the same object after
      // ClearSlots.
      info.followUpDataState = new AnalysisState(info.dataState);
    }
    else
    {
      info.followUpDataState.ClearSlots();
    }

    // Starts from the stored entering control state on every visit, not from the previous
    // follow-up state.
    info.followUpControlState = new ExceptionFlowState(info.controlState);

    m_currentPoint = this.GetCodePoint(sequenceNumber);
    m_currentPoint.ModelDataFlow(info.followUpDataState);

    // The IMethodAnalysisContext members below read these fields, so they are set before control
    // flow is modelled.
    m_activeControlState = info.followUpControlState;
    m_activeState = info.followUpDataState;
    m_state = info.dataState;

    m_currentPoint.ModelControlFlow(
                info.followUpControlState,
                info.followUpDataState);
  }

  /// <summary>
  /// Warnings and errors stay null until the first one is added; the sequence's code blocks are
  /// reset so a new run starts from a clean block state.
  /// </summary>
  private void Initialise()
  {
    m_infoAtPosition = new Dictionary<int, SequenceState>();
    m_exceptionsAtPosition = new Dictionary<int, bool>();
    m_returnsAtPosition = new Dictionary<int, bool>();
    m_potentialMethodCalls = new Dictionary<int, IEnumerable<IMethodSignature>>();
    m_allThrownWarnings = null;
    m_allThrownErrors = null;
    m_methodsToAnalyze = new Queue<PendingSequence>();

    // The code blocks of the points analysed here (a new Sequence would have blocks of its own).
    foreach (ICodePoint point in m_sequenceElements)
    {
      ICodeBlock block = point as ICodeBlock;
      if (block != null)
      {
        block.ResetControlStates();
      }
    }
  }

  /// <summary>
  /// Modelling a point may queue further points, so the loop runs until nothing is pending.
  /// Collected warnings and errors are reported only afterwards, with this method as their source.
  /// </summary>
  private void ProcessQueue()
  {
    if (this.Options == null)
    {
      this.Options = new EngineOptions();
    }

    while (m_methodsToAnalyze.Count > 0)
    {
      PendingSequence next = m_methodsToAnalyze.Dequeue();
      AnalysePoint(next.nextSequence, next.prevDataState, next.prevControlState, next.recheck);
    }

    if (m_messageTarget == null)
    {
      return;
    }

    if (m_allThrownWarnings != null)
    {
      foreach (Dictionary<EngineWarning, object[]> warnings in m_allThrownWarnings.Values)
      {
        foreach (KeyValuePair<EngineWarning, object[]> warning in warnings)
        {
          m_messageTarget.AddMessage(
            new EngineWarningMessage(
              null,
              warning.Value,
              m_method,
              warning.Key));
        }
      }
    }

    if (m_allThrownErrors != null)
    {
      foreach (Dictionary<EngineError, object[]> errors in m_allThrownErrors.Values)
      {
        foreach (KeyValuePair<EngineError, object[]> error in errors)
        {
          m_messageTarget.AddMessage(
            new ErrorMessage(
              null,
              error.Value,
              m_method,
              error.Key));
        }
      }
    }
  }

  /// <summary>
  /// Needs a prior analysis so the point's stored states exist; those states are queued and then
  /// cleared in the stored entry.
  /// </summary>
  public void EnqueueSequence(int sequenceNumber)
  {
    if (m_infoAtPosition == null)
    {
      throw new InvalidOperationException(ExceptionMessages.b());
    }

    if (m_methodsToAnalyze == null)
    {
      m_methodsToAnalyze = new Queue<PendingSequence>();
    }

    m_infoAtPosition.TryGetValue(sequenceNumber, out SequenceState info);
    if (info == null)
    {
      return;
    }

    if (info.dataState == null)
    {
      return;
    }

    m_methodsToAnalyze.Enqueue(new PendingSequence(sequenceNumber, info.dataState, info.controlState));
    info.controlState = null;
    info.dataState = null;
    info.followUpControlState = null;
    info.followUpDataState = null;
  }

  /// <summary>
  /// The first call runs the full analysis; later calls drain any queue built by EnqueueSequence
  /// and report whether there was work. The finally block drops the queue, so the next call returns
  /// false until EnqueueSequence is used again. A failure also clears all results.
  /// </summary>
  public bool TryProcessNext()
  {
    if (m_infoAtPosition == null)
    {
      return AnalyseAll();
    }

    try
    {
      if (m_methodsToAnalyze == null || m_methodsToAnalyze.Count <= 0)
      {
        return false;
      }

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
  /// Returns null for a point that exists but was never reached; GetCodePoint is called only so
  /// that a number that doesn't exist raises SequenceNumberNotFoundException.
  /// </summary>
  private SequenceState GetSequenceState(int sequenceNumber)
  {
    if (m_infoAtPosition == null)
    {
      AnalyseAll();
    }

    if (m_infoAtPosition.TryGetValue(sequenceNumber, out SequenceState info))
    {
      return info;
    }

    this.GetCodePoint(sequenceNumber);
    return null;
  }

  public AnalysisState GetDataStateBefore(int sequenceNumber)
  {
    SequenceState info = GetSequenceState(sequenceNumber);
    if (info == null)
    {
      return null;
    }

    return info.dataState;
  }

  public AnalysisState GetDataStateAfter(int sequenceNumber)
  {
    SequenceState info = GetSequenceState(sequenceNumber);
    if (info == null)
    {
      return null;
    }

    return info.followUpDataState;
  }

  /// <summary>
  /// Built once and cached until Clear. Exceptions from flagged points are de-duplicated and
  /// grouped by value. Values with finite types are folded into one combined entry that lists its
  /// sources, while the other values are added one by one. Example: finite {A} and {B} from two
  /// points plus an open-ended C give two entries, {A, B} with both sources, and C.
  /// </summary>
  public IEnumerable<ExceptionValue> Exceptions
  {
    get
    {
      if (m_exceptionsAtPosition == null)
      {
        AnalyseAll();
      }

      if (m_thrownExceptions == null)
      {
        m_thrownExceptions = new List<ExceptionValue>();
        Dictionary<ExceptionValue, bool> seen = new Dictionary<ExceptionValue, bool>();
        Dictionary<IValueSet, List<ExceptionValue>> byValue = new Dictionary<IValueSet, List<ExceptionValue>>();

        foreach (int sequenceNumber in m_exceptionsAtPosition.Keys)
        {
          SequenceState info = GetSequenceState(sequenceNumber);
          if (info == null)
          {
            continue;
          }

          IEnumerable<ExceptionValue> thrown = info.followUpControlState.ExceptionsThrown;
          if (thrown == null)
          {
            continue;
          }

          foreach (ExceptionValue exception in thrown)
          {
            if (seen.ContainsKey(exception))
            {
              continue;
            }

            if (!byValue.TryGetValue(exception.ThrownValues, out List<ExceptionValue> group))
            {
              group = new List<ExceptionValue>();
              byValue[exception.ThrownValues] = group;
            }

            group.Add(exception);
            seen[exception] = true;
          }
        }

        IValueSet combined = null;
        List<ExceptionValue> combinedSources = new List<ExceptionValue>();
        foreach (List<ExceptionValue> group in byValue.Values)
        {
          foreach (ExceptionValue exception in group)
          {
            IValueSet value = exception.ThrownValues;
            if (value.FiniteTypes)
            {
              if (combined == null)
              {
                combined = value.Clone();
              }
              else
              {
                combined.CombineWith(value, m_typeInformation);
              }

              combinedSources.Add(exception);
            }
            else
            {
              m_thrownExceptions.Add(exception);
            }
          }
        }

        if (combined != null)
        {
          m_thrownExceptions.Add(new ExceptionValue(MethodSignature, combined, combinedSources));
        }
      }

      return m_thrownExceptions;
    }
  }

  /// <summary>
  /// Combines the reference values left at every point flagged through CanReturn into one set with
  /// the method's return type as its base type. It stays null when no point leaves a value, and is
  /// cached until Clear.
  /// </summary>
  public IValueSet ReturnValues
  {
    get
    {
      if (m_returnsAtPosition == null)
      {
        AnalyseAll();
      }

      if (m_returnValues == null)
      {
        foreach (int sequenceNumber in m_returnsAtPosition.Keys)
        {
          SequenceState info = GetSequenceState(sequenceNumber);
          IValueSet returned = info.followUpControlState.ReturnValueThrown;
          if (returned == null)
          {
            continue;
          }

          if (m_returnValues == null)
          {
            m_returnValues = new ObjectValueSet(UnspecifiedVariable.GetInstance());
            m_returnValues.BaseType = m_method.ReturnType;
            m_returnValues.Store(returned);
          }
          else
          {
            m_returnValues.CombineWith(returned, m_typeInformation);
          }
        }

        if (m_returnValues != null)
        {
          m_returnValues.SetKeyPresence("WillBeRefined", Presence.Possible);
        }
      }

      return m_returnValues;
    }
  }

  /// <summary>
  /// Used only by the predecessor pass: records one point's successor edges and call sites and
  /// ignores blocks, exceptions, returns and messages.
  /// </summary>
  private sealed class PredecessorControlState : IControlState, IMessageReceiver
  {
    private readonly SequenceFlowAnalysis m_analysis;
    private readonly ICodePoint m_point;

    public PredecessorControlState(SequenceFlowAnalysis analysis, ICodePoint point)
    {
      m_analysis = analysis;
      m_point = point;
    }

    public void AddFollowingSequenceNumbers(IEnumerable<int> followingSequenceNumbers)
    {
      foreach (int cu in followingSequenceNumbers)
      {
        // Every valid number got a list in the first pass, so a missing key means a successor
        // outside the method.
        if (!m_analysis.m_knownFollowingSequence.ContainsKey(cu))
        {
          throw new SequenceNumberNotFoundException(string.Format(
         CultureInfo.InvariantCulture,
         ExceptionMessages.bi(),
         m_point.SequenceNumber,
         cu));
        }

        m_analysis.m_knownFollowingSequence[cu].Add(m_point);
      }
    }

    public void AddCustomSequence(int sequenceNumber, IControlState customControlState, IDataFlowState customDataState)
    {
      // A custom sequence counts as an ordinary successor here; its custom states are not used.
      this.AddFollowingSequenceNumbers(new int[] { sequenceNumber });
    }

    /// <summary>
    /// Successors recorded from here still belong to the same point.
    /// </summary>
    public IControlState CreateFollowingState()
    {
      return this;
    }

    public void EnterCodeBlock(ICodeBlock block)
    {
    }

    public ICodeBlock[] ActiveCodeBlocks
    {
      get
      {
        return new ICodeBlock[0];
      }
    }

    public ICodeBlock CurrentCodeBlock
    {
      get
      {
        return null;
      }
    }

    public ICodeBlock LeaveCodeBlock(IDataFlowState dataState)
    {
      return null;
    }

    public void LeaveCodeBlock(ICodeBlock block, IDataFlowState dataState)
    {
    }

    public IControlState BranchToActiveExceptionBlock(ICodeBlock catchBlock, IDataFlowState dataState, IValueSet exception)
    {
      return this;
    }

    public void ThrowException(ExceptionValue exception, bool unhandled)
    {
    }

    public void ThrowExceptions(IEnumerable<ExceptionValue> exceptions, bool unhandled)
    {
    }

    public void ReturnValue(IValueSet returnValue, IDataFlowState dataState)
    {
    }

    public IEnumerable<BlockValuePair> CodeBlocksForException(
     IValueSet exceptionValue,
     out bool mightBeUnhandled,
     out IValueSet unhandledValues)
    {
      // Every exception is reported as possibly unhandled, with no handling blocks.
      mightBeUnhandled = true;
      unhandledValues = null;
      return null;
    }

    /// <summary>
    /// Each call adds this point, so a point that calls the same method twice appears twice.
    /// </summary>
    public void CallMethod(IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters, IDataFlowState dataState, IVariable returnVariable, bool isVirtual)
    {
      if (!m_analysis.m_calledMethods.TryGetValue(method, out List<ICodePoint> points))
      {
        points = m_analysis.m_calledMethods[method] =
           new List<ICodePoint>();
      }

      points.Add(m_point);
    }

    public ZalriLio.Exceptions.Engine.IOptions Options
    {
      get
      {
        return m_analysis.Options;
      }
    }

    public void AddWarning(EngineWarning warning, params object[] information)
    {
    }

    public void AddError(EngineError error, params object[] information)
    {
    }
  }

  #region IMethodAnalysisContext Members

  ITypeSystem IMethodAnalysisContext.TypeProvider
  {
    get
    {
      return m_typeInformation;
    }
  }

  /// <summary>
  /// Queues every successor with the same m_activeState object and the given control state, which
  /// must be an ExceptionFlowState or the cast throws.
  /// </summary>
  void IMethodAnalysisContext.SetFollowingSequenceNumbers(
    IControlState state,
    IEnumerable<int> followingSequenceNumbers)
  {
    if (followingSequenceNumbers == null)
    {
      return;
    }

    foreach (int cu in followingSequenceNumbers)
    {
      m_methodsToAnalyze.Enqueue(new PendingSequence(
         cu,
         this.m_activeState,
         (ExceptionFlowState)state));
    }
  }

  void IMethodAnalysisContext.AddCustomSequence(
    IControlState controlState,
    int sequenceNumber,
    IControlState customControlState,
    IDataFlowState customDataState)
  {
    // The custom states must be an AnalysisState and an ExceptionFlowState, or the casts throw.
    m_methodsToAnalyze.Enqueue(new PendingSequence(
       sequenceNumber,
       (AnalysisState)customDataState,
       (ExceptionFlowState)customControlState));
  }

  int IMethodAnalysisContext.CurrentSequenceNumber
  {
    get
    {
      return this.m_currentSequenceNumber;
    }
  }

  ICodePoint IMethodAnalysisContext.CurrentCodePoint
  {
    get
    {
      return this.m_currentPoint;
    }
  }

  /// <summary>
  /// Replaces the state that successors queued after this call will receive.
  /// </summary>
  void IMethodAnalysisContext.SetActiveDataState(IDataFlowState state)
  {
    m_activeState = (AnalysisState)state;
  }

  void IMethodAnalysisContext.CanThrowException(IControlState controlState)
  {
    m_exceptionsAtPosition[this.m_currentSequenceNumber] = true;
  }

  /// <summary>
  /// Replaces any set already recorded for the current point.
  /// </summary>
  void IMethodAnalysisContext.WillCallMethods(IControlState controlState, IEnumerable<IMethodSignature> signature)
  {
    this.m_potentialMethodCalls[this.m_currentSequenceNumber] = signature;
  }

  IMethodProvider IMethodAnalysisContext.MethodProvider
  {
    get
    {
      return this.m_methodProvider;
    }
  }

  IDataFlowState IMethodAnalysisContext.DataStateBefore
  {
    get
    {
      return this.m_state;
    }
  }

  void IMethodAnalysisContext.CanReturn(IControlState controlState)
  {
    m_returnsAtPosition[this.m_currentSequenceNumber] = true;
  }

  ExceptionFlowState IMethodAnalysisContext.ActiveControlState
  {
    get
    {
      return this.m_activeControlState;
    }
  }

  IEnumerable<IVariable> IMethodAnalysisContext.ReferenceParameters
  {
    get
    {
      return this.m_inputParameters;
    }
  }

  /// <summary>
  /// Queues a forced re-analysis with the point's stored states, so AnalysePoint doesn't skip it; a
  /// point never reached is ignored.
  /// </summary>
  void IMethodAnalysisContext.RecheckSequenceNumber(int seqNum)
  {
    if (!m_infoAtPosition.TryGetValue(seqNum, out SequenceState info))
    {
      return;
    }

    PendingSequence os = new PendingSequence(
       seqNum,
       info.dataState,
       info.controlState);

    os.recheck = true;
    m_methodsToAnalyze.Enqueue(os);
  }

  #endregion

  #region IMessageReceiver Members

  /// <summary>
  /// Filed under the point being modelled and sent out by ProcessQueue after the worklist drains.
  /// </summary>
  public void AddWarning(EngineWarning warning, params object[] information)
  {
    if (m_allThrownWarnings == null)
    {
      m_allThrownWarnings = new Dictionary<int, Dictionary<EngineWarning, object[]>>();
    }

    if (!this.m_allThrownWarnings.TryGetValue(this.m_currentSequenceNumber, out Dictionary<EngineWarning, object[]> warnings))
    {
      warnings = m_allThrownWarnings[m_currentSequenceNumber] = new Dictionary<EngineWarning, object[]>();
    }

    warnings[warning] = information;
  }

  public void AddError(EngineError error, params object[] information)
  {
    if (m_allThrownErrors == null)
    {
      m_allThrownErrors = new Dictionary<int, Dictionary<EngineError, object[]>>();
    }

    if (!this.m_allThrownErrors.TryGetValue(this.m_currentSequenceNumber, out Dictionary<EngineError, object[]> errors))
    {
      errors = m_allThrownErrors[m_currentSequenceNumber] = new Dictionary<EngineError, object[]>();
    }

    errors[error] = information;
  }

  #endregion

  #region IMessageSource Members

  public void SetMessageDelegate(IMessageTarget messageTarget)
  {
    m_messageTarget = messageTarget;
  }

  #endregion

  #region Nested type: SequenceState

  /// <summary>
  /// The states entering one point (merged over visits) and the states after modelling it;
  /// Exceptions and ReturnValues read the follow-up control state.
  /// </summary>
  private class SequenceState
  {
    public AnalysisState dataState;
    public AnalysisState followUpDataState;
    public ExceptionFlowState controlState;
    public ExceptionFlowState followUpControlState;
  }

  #endregion

  #region Nested type: PendingSequence

  /// <summary>
  /// One unit of work: a point to model, the states it is reached with, and a recheck flag that
  /// AnalysePoint receives as force.
  /// </summary>
  private class PendingSequence
  {
    public readonly int nextSequence;
    public readonly AnalysisState prevDataState;
    public readonly ExceptionFlowState prevControlState;
    public bool recheck;

    public PendingSequence(int nextSeq, AnalysisState prevState, ExceptionFlowState prevControlState)
    {
      this.nextSequence = nextSeq;
      this.prevDataState = prevState;
      this.prevControlState = prevControlState;
    }
  }

  #endregion
}
