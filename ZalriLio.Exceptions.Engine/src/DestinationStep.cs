internal sealed partial class DestinationStep : JumpStep, ICodePoint
{
	private readonly IVariable destination;

	/// <summary>
	/// JumpStep receives nextSequence as the single successor, in a one-element array.
	/// </summary>
	public DestinationStep(int sequenceNumber, int nextSequence, IVariable destination)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		this.destination = destination;
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}
}
