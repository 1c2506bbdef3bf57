internal sealed partial class ArrayCreationStep : ICodePoint
{
	private readonly int sequenceNumber;
	private readonly int nextSequence;
	private readonly IType nullReferenceException;

	public ArrayCreationStep(int sequenceNumber, int nextSequence, IType nullReferenceException)
	{
		this.sequenceNumber = sequenceNumber;
		this.nextSequence = nextSequence;
		this.nullReferenceException = nullReferenceException;
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	/// <summary>
	/// Three values are loaded through the unspecified variable and only the third is kept, stored
	/// under the "array" key of IntermediateState for whatever reads that key after this step.
	/// </summary>
	public void ModelDataFlow(IDataFlowState dataState)
	{
		dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.Load(UnspecifiedVariable.GetInstance());
		IValueSet array = dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.IntermediateState["array"] = array;
	}

	public int SequenceNumber
	{
		get { return sequenceNumber; }
	}
}
