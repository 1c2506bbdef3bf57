internal sealed partial class ReturnStep
{
	private readonly bool popsValue;

	/// <summary>
	/// A return that hands back the value on top of the stack (ret in a method with a result).
	/// </summary>
	public ReturnStep(int sequenceNumber)
	{
		this.sequenceNumber = sequenceNumber;
		this.popsValue = true;
	}

	/// <summary>
	/// The value returned is popped from the stack; a method without a body returns any value of
	/// its return type, and a void method none.
	/// </summary>
	public void ModelDataFlow(IDataFlowState dataState)
	{
		if (popsValue)
		{
			dataState.IntermediateState["returnValue"] = dataState.Load(UnspecifiedVariable.GetInstance());
		}
		else if (!StepHelper.IsVoid(returnType))
		{
			dataState.IntermediateState["returnValue"] = ObjectValueSet.UnknownValue(returnType);
		}
	}
}
