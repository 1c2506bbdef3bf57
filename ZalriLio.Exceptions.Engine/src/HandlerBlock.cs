using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// A handler region of a try block: a finally, fault or filter block, or (as
/// MultipleCatchClause) a catch block. Handlers added by the owning try block run when control
/// enters and leaves it; what is to happen after the block ends (a pending leave or rethrow) is
/// recorded per key and played back when it ends.
/// </summary>
internal class HandlerBlock : ICodeBlock
{
	private readonly int m_firstSequenceNumber;
	private readonly int m_lastSequenceNumber;
	private ICodeBlock m_owner;
	private NodeEventHandler m_enterDataFlow;
	private NodeEventHandler m_exitDataFlow;
	private MatchEventHandler m_exitControlFlow;
	private List<int> m_leavingSequencePoints;
	private readonly Dictionary<object, RecordingControlState> m_controlStatesAfterExit = new Dictionary<object, RecordingControlState>();

	public HandlerBlock(int firstSequenceNumber, int lastSequenceNumber)
	{
		m_firstSequenceNumber = firstSequenceNumber;
		m_lastSequenceNumber = lastSequenceNumber;
	}

	public ICodeBlock Owner
	{
		get { return m_owner; }
		set { m_owner = value; }
	}

	public int EntrySequenceNumber
	{
		get { return m_firstSequenceNumber; }
	}

	public int FinalSequenceNumber
	{
		get { return m_lastSequenceNumber; }
	}

	public void AddEnterDataFlowHandler(NodeEventHandler handler)
	{
		m_enterDataFlow = (NodeEventHandler)Delegate.Combine(m_enterDataFlow, handler);
	}

	public void AddExitDataFlowHandler(NodeEventHandler handler)
	{
		m_exitDataFlow = (NodeEventHandler)Delegate.Combine(m_exitDataFlow, handler);
	}

	public void AddExitControlFlowHandler(MatchEventHandler handler)
	{
		m_exitControlFlow = (MatchEventHandler)Delegate.Combine(m_exitControlFlow, handler);
	}

	public void ModelDataFlowOnEntry(IDataFlowState controlState)
	{
		if (m_enterDataFlow != null)
		{
			m_enterDataFlow(this, new CodeBlockModelDataFlowEventArgs(controlState));
		}
	}

	public void ModelDataFlowOnExit(IDataFlowState controlState)
	{
		if (m_exitDataFlow != null)
		{
			m_exitDataFlow(this, new CodeBlockModelDataFlowEventArgs(controlState));
		}
	}

	/// <summary>
	/// A new recording for the key, replacing any earlier one; it is played back whenever the
	/// block ends.
	/// </summary>
	public IControlState GetControlStateAfterExit(object key)
	{
		return m_controlStatesAfterExit[key] = new RecordingControlState();
	}

	public void ModelControlFlowOnExit(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		if (m_exitControlFlow != null)
		{
			m_exitControlFlow(this, new CodeBlockModelControlFlowEventArgs(controlState, stateAfterDataFlow));
		}

		foreach (RecordingControlState recorded in new List<RecordingControlState>(m_controlStatesAfterExit.Values))
		{
			recorded.PlayBack(controlState, stateAfterDataFlow);
		}
	}

	public void AddLeavingSequencePoint(int sequencePoint)
	{
		if (m_leavingSequencePoints == null)
		{
			m_leavingSequencePoints = new List<int>();
		}

		if (!m_leavingSequencePoints.Contains(sequencePoint))
		{
			m_leavingSequencePoints.Add(sequencePoint);
		}
	}

	public IEnumerable<int> LeavingSequencePoints
	{
		get
		{
			if (m_leavingSequencePoints == null)
			{
				return new int[0];
			}

			return new ReadOnlyCollection<int>(m_leavingSequencePoints);
		}
	}

	public void ResetControlStates()
	{
		m_controlStatesAfterExit.Clear();
		m_leavingSequencePoints = null;
	}

	public virtual ICodeBlock FinallyBlock
	{
		get { return null; }
	}

	public virtual ICodeBlock FaultBlock
	{
		get { return null; }
	}

	public virtual IEnumerable<IExceptionBlock> CatchBlocks
	{
		get { return new IExceptionBlock[0]; }
	}
}

/// <summary>
/// A catch block: it catches the exceptions of its type, or those its filter block accepts.
/// </summary>
internal sealed class MultipleCatchClause : HandlerBlock, IExceptionBlock
{
	private IType m_exceptionType;
	private ICodeBlock m_filterBlock;

	public MultipleCatchClause(int firstSequenceNumber, int lastSequenceNumber)
		: base(firstSequenceNumber, lastSequenceNumber)
	{
	}

	public IType ExceptionType
	{
		get { return m_exceptionType; }
		set { m_exceptionType = value; }
	}

	public ICodeBlock FilterBlock
	{
		get { return m_filterBlock; }
		set { m_filterBlock = value; }
	}
}
