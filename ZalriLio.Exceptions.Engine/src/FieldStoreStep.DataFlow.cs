internal sealed partial class FieldStoreStep
{
	/// <summary>
	/// Pops the value and the object (stfld) and stores the value in the field.
	/// </summary>
	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet value = dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.Store(fieldVariable, value);
	}
}
