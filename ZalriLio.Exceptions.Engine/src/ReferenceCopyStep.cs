/*
 * Models a store through an address: the loaded value is written into each variable the address
 * may refer to.
 */
using System.Collections.Generic;

internal sealed class ReferenceCopyStep : JumpStep, ICodePoint
{
	public ReferenceCopyStep(int sequenceNumber, int nextSequence)
		: base(sequenceNumber, new int[] { nextSequence })
	{
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet value = dataState.Load(UnspecifiedVariable.GetInstance());
		IValueSet address = dataState.Load(UnspecifiedVariable.GetInstance());
		// An address without references but with a Source is reloaded from that source so its
		// references can be used.
		if (address.References == null && address.Source != null)
		{
			address = dataState.Load(address.Source);
		}

		List<IVariable> targets;
		if (address.References != null)
		{
			targets = new List<IVariable>(address.References);
		}
		else
		{
			targets = new List<IVariable>();
		}

		if (targets.Count <= 0)
		{
			return;
		}

		// One target gets the value outright; with several, each keeps its old values combined
		// with the new one, since any of them may be the one written.
		if (targets.Count == 1)
		{
			dataState.Store(targets[0], value.Clone());
			return;
		}

		foreach (IVariable target in targets)
		{
			IValueSet combined = dataState.Load(target).Clone();
			combined.CombineWith(value, dataState.TypeProvider);
			dataState.Store(target, combined);
		}
	}
}
