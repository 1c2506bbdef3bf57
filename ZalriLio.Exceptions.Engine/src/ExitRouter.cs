using System.Collections.Generic;

/// <summary>
/// Takes control out of the active code blocks one at a time, innermost first, as a leave, a
/// throw or a branch to a catch block does. Leaving a block that has a finally block runs it:
/// control enters the finally block, and whatever is to happen next is recorded and played back
/// when the finally block ends. Until a finally block is passed (or a control state is given with
/// TryBlockCatchPassActiveControlState), the steps are recorded and played into the left state by
/// TryBlockCatchPassFinish.
/// </summary>
internal sealed class ExitRouter
{
	private readonly IControlState m_controlState;
	private readonly IDataFlowState m_dataState;
	private readonly int m_sequenceNumber;
	private readonly ICodeBlock[] m_blocks;
	private int m_position;
	private RecordingControlState m_recording;
	private IControlState m_edge;
	private bool m_finished;

	public ExitRouter(IControlState controlState, IDataFlowState dataState, int sequenceNumber)
	{
		m_controlState = controlState;
		m_dataState = dataState;
		m_sequenceNumber = sequenceNumber;
		m_blocks = controlState.ActiveCodeBlocks ?? new ICodeBlock[0];
		m_recording = new RecordingControlState();
		m_edge = m_recording;

		// Control enters a handler with an empty stack.
		if (dataState != null)
		{
			dataState.Empty(UnspecifiedVariable.GetInstance());
		}
	}

	public int SequenceNumber
	{
		get { return m_sequenceNumber; }
	}

	/// <summary>
	/// The innermost block not yet left, or null when all have been left.
	/// </summary>
	public ICodeBlock TryBlockCatchPassControlState
	{
		get { return m_position < m_blocks.Length ? m_blocks[m_position] : null; }
	}

	/// <summary>
	/// Where the next steps go: the left state (recorded), or after a finally block, its recording.
	/// </summary>
	public IControlState TryBlockCatchPassEdge
	{
		get { return m_edge; }
	}

	public IDataFlowState TryBlockCatchPassDataState
	{
		get { return m_dataState; }
	}

	/// <summary>
	/// Makes the steps go straight into the given state instead of being recorded.
	/// </summary>
	public void TryBlockCatchPassActiveControlState(IControlState controlState)
	{
		m_edge = controlState;
		m_recording = null;
	}

	/// <summary>
	/// Leaves the innermost block; with runFinally, through its finally block (or, for an
	/// exception thrown on, its fault block), whose end then continues with the steps that follow
	/// (recorded under the key).
	/// </summary>
	public void TryBlockCatchPassStep(object key, bool runFinally)
	{
		ICodeBlock block = TryBlockCatchPassControlState;
		if (block == null)
		{
			return;
		}

		m_edge.LeaveCodeBlock(m_dataState);
		m_position++;
		if (m_dataState != null)
		{
			// A catch block drops the exception it caught.
			block.ModelDataFlowOnExit(m_dataState);
		}

		// A fault block runs like a finally block, but only for an exception on its way out.
		ICodeBlock finallyBlock = runFinally ? block.FinallyBlock : null;
		if (block.FinallyBlock == null && block.FaultBlock != null && key is string && ((string)key).StartsWith("unhandled", System.StringComparison.Ordinal))
		{
			finallyBlock = block.FaultBlock;
		}

		if (finallyBlock != null)
		{
			m_edge.EnterCodeBlock(finallyBlock);
			m_edge.AddFollowingSequenceNumbers(new int[] { finallyBlock.EntrySequenceNumber });
			m_edge = finallyBlock.GetControlStateAfterExit(key);

			// Where the finally block has been seen to end already, it must end again to play
			// the new recording back.
			ExceptionFlowState analysed = m_controlState as ExceptionFlowState;
			if (analysed != null)
			{
				analysed.RecheckLeavingPoints(finallyBlock);
			}
		}
	}

	/// <summary>
	/// The blocks not left yet, innermost on top.
	/// </summary>
	public Stack<ICodeBlock> TryBlockCatchPassSavedCodeBlocks()
	{
		Stack<ICodeBlock> saved = new Stack<ICodeBlock>();
		for (int i = m_blocks.Length - 1; i >= m_position; i--)
		{
			saved.Push(m_blocks[i]);
		}

		return saved;
	}

	/// <summary>
	/// Plays the recorded steps into the left state (once).
	/// </summary>
	public void TryBlockCatchPassFinish()
	{
		if (m_finished)
		{
			return;
		}

		m_finished = true;
		if (m_recording != null)
		{
			m_recording.PlayBack(m_controlState, m_dataState);
		}
	}
}
