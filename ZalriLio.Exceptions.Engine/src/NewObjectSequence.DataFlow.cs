internal sealed partial class NewObjectSequence
{
	private IntegralState mOwner;

	public NewObjectSequence(int sequenceNumber, int nextSequence, IType newType, IVariable store, bool callsConstructor)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		mNewType = newType;
		mStore = store;
		mCallsConstructor = callsConstructor;
	}

	/// <summary>
	/// Stores a new value of exactly the new type. A constant known to be zero is kept as the
	/// null value, so that a branch on it can be decided.
	/// </summary>
	public void ModelDataFlow(IDataFlowState dataState)
	{
		ObjectValueSet value = ObjectValueSet.NewObject(mNewType);
		if (mOwner == IntegralState.Zero)
		{
			value.Nullability = NullabilityState.IsNull;
		}

		if (mStore != null)
		{
			dataState.Store(mStore, value);
		}
	}
}
