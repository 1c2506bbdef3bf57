internal sealed partial class ReturnStep : ICodePoint
{
	private readonly int sequenceNumber;
	private readonly IType returnType;

	public ReturnStep(int sequenceNumber, IType returnType)
	{
		this.sequenceNumber = sequenceNumber;
		this.returnType = returnType;
	}

	/// <summary>
	/// Ends this path instead of continuing to a next step.
	/// </summary>
	public StepKind Action
	{
		get { return StepKind.Return; }
	}

	public int SequenceNumber
	{
		get { return sequenceNumber; }
	}

	/// <summary>
	/// With no data-flow state nothing is reported. A "returnValue" entry that is not an IValueSet
	/// is ignored, while a missing entry reports a null return value.
	/// </summary>
	public void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		if (stateAfterDataFlow == null)
		{
			return;
		}

		object returnValue;
		if (stateAfterDataFlow.IntermediateState.TryGetValue("returnValue", out returnValue))
		{
			IValueSet values = returnValue as IValueSet;
			if (values != null)
			{
				controlState.ReturnValue(values, stateAfterDataFlow);
			}
		}
		else
		{
			// A void method returns too, with what its by-reference parameters hold.
			controlState.ReturnValue(null, stateAfterDataFlow);
		}
	}
}
