internal sealed partial class CheckedCastStep
{
	/// <summary>
	/// Unboxing pops the object and pushes its value (or, for unbox, the value's address).
	/// </summary>
	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet boxed = dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.IntermediateState["unboxed"] = boxed;

		ObjectValueSet value = ObjectValueSet.NewObject(unboxType);
		if (pushAsPointer)
		{
			value.SourceValueSet = boxed;
		}

		dataState.Store(UnspecifiedVariable.GetInstance(), value);
	}

	/// <summary>
	/// Unboxing null throws NullReferenceException, and an object of another type
	/// InvalidCastException, each as the options ask.
	/// </summary>
	public void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		if (stateAfterDataFlow != null)
		{
			object boxed;
			if (stateAfterDataFlow.IntermediateState.TryGetValue("unboxed", out boxed))
			{
				IValueSet value = boxed as IValueSet;
				StepHelper.ThrowIfMightBeNull(controlState, value, nullRefType, this);
				StepHelper.ThrowIfMightNotCast(controlState, stateAfterDataFlow, value, unboxType, invalidCastType, this);
			}
		}

		controlState.AddFollowingSequenceNumbers(new int[] { nextSequence });
	}
}
