internal sealed partial class ArrayCreationStep
{
	/// <summary>
	/// Storing into a null array throws NullReferenceException; otherwise control goes on.
	/// </summary>
	public void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		if (stateAfterDataFlow != null)
		{
			object array;
			if (stateAfterDataFlow.IntermediateState.TryGetValue("array", out array))
			{
				StepHelper.ThrowIfMightBeNull(controlState, array as IValueSet, nullReferenceException, this);
			}
		}

		controlState.AddFollowingSequenceNumbers(new int[] { nextSequence });
	}
}
