internal sealed partial class FieldStoreStep : JumpStep, ICodePoint
{
	private readonly IAddressable fieldVariable;

	/// <summary>
	/// The only successor passed to JumpStep is nextSequence, wrapped in a one-element array.
	/// </summary>
	public FieldStoreStep(int sequenceNumber, int nextSequence, IAddressable fieldVariable)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		this.fieldVariable = fieldVariable;
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}
}
