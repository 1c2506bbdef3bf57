using System;

/// <summary>
/// Handed to a code block's data-flow handlers on entry and exit.
/// </summary>
internal sealed class CodeBlockModelDataFlowEventArgs : EventArgs
{
	private readonly IDataFlowState m_dataState;

	public CodeBlockModelDataFlowEventArgs(IDataFlowState dataState)
	{
		m_dataState = dataState;
	}

	public IDataFlowState DataState
	{
		get { return m_dataState; }
	}
}

/// <summary>
/// Handed to a code block's control-flow handlers when the block is left.
/// </summary>
internal sealed class CodeBlockModelControlFlowEventArgs : EventArgs
{
	private readonly IControlState m_controlState;
	private readonly IDataFlowState m_dataState;

	public CodeBlockModelControlFlowEventArgs(IControlState controlState, IDataFlowState dataState)
	{
		m_controlState = controlState;
		m_dataState = dataState;
	}

	public IControlState ControlState
	{
		get { return m_controlState; }
	}

	public IDataFlowState DataState
	{
		get { return m_dataState; }
	}
}
