internal sealed partial class CheckedCastStep : ICodePoint
{
	private readonly int sequenceNumber;
	private readonly int nextSequence;
	private readonly IType unboxType;
	private readonly IType nullRefType;
	private readonly bool pushAsPointer;
	private readonly IType invalidCastType;

	/// <summary>
	/// The constructor takes invalidCastType before pushAsPointer, unlike the field order, so
	/// callers must pass both exception types first and the flag last.
	/// </summary>
	public CheckedCastStep(int sequenceNumber, int nextSequence, IType unboxType, IType nullRefType, IType invalidCastType, bool pushAsPointer)
	{
		this.sequenceNumber = sequenceNumber;
		this.nextSequence = nextSequence;
		this.unboxType = unboxType;
		this.pushAsPointer = pushAsPointer;
		this.nullRefType = nullRefType;
		this.invalidCastType = invalidCastType;
	}

	/// <summary>
	/// Control falls through to the next step.
	/// </summary>
	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public int SequenceNumber
	{
		get { return sequenceNumber; }
	}
}
