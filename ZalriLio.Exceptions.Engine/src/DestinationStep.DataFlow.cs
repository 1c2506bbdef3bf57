internal sealed partial class DestinationStep
{
	/// <summary>
	/// Pops the top of the stack into the variable (stloc, starg).
	/// </summary>
	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet value = dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.Store(destination, value);
	}
}
