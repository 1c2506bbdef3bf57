using System.Collections.Generic;

/// <summary>
/// A code point with a sequence number and a fixed list of the points that can follow it; by
/// default control passes on to all of them.
/// </summary>
internal abstract class JumpStep
{
	private readonly int m_sequenceNumber;
	private readonly List<int> m_nextSequence;

	protected JumpStep()
		: this(SequenceNumberGenerator.DefaultSequenceNumber())
	{
	}

	protected JumpStep(int sequenceNumber)
	{
		m_sequenceNumber = sequenceNumber;
		m_nextSequence = new List<int>();
	}

	protected JumpStep(int sequenceNumber, IEnumerable<int> nextSequence)
	{
		m_sequenceNumber = sequenceNumber;
		m_nextSequence = nextSequence == null ? new List<int>() : new List<int>(nextSequence);
	}

	public int SequenceNumber
	{
		get { return m_sequenceNumber; }
	}

	public IList<int> NextSequence
	{
		get { return m_nextSequence; }
	}

	public virtual void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		controlState.AddFollowingSequenceNumbers(NextSequence);
	}
}
