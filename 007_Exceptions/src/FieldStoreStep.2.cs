internal sealed partial class FieldStoreStep
{
	private IType m_nullReferenceType;

	/// <summary>
	/// The NullReferenceException type raised when the object stored into may be null.
	/// </summary>
	public void SetNullReferenceType(IType nullReferenceType)
	{
		m_nullReferenceType = nullReferenceType;
	}

	/// <summary>
	/// Pops the value and the object (stfld) and stores the value in the field.
	/// </summary>
	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet value = dataState.Load(UnspecifiedVariable.GetInstance());
		IValueSet instance = dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.IntermediateState["instance"] = instance;
		dataState.Store(fieldVariable, value);
	}

	public override void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		if (stateAfterDataFlow != null)
		{
			object instance;
			if (stateAfterDataFlow.IntermediateState.TryGetValue("instance", out instance))
			{
				StepHelper.ThrowIfMightBeNull(controlState, instance as IValueSet, m_nullReferenceType, this);
			}
		}

		base.ModelControlFlow(controlState, stateAfterDataFlow);
	}
}
