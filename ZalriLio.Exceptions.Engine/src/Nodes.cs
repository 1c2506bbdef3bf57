/*
 * The code points MethodBodyReader makes for the IL instructions that are not steps or sequences
 * of their own: each models what the instruction does to the stack and variables, and which
 * points can follow it, raising the exceptions the instruction throws by itself (as the options
 * ask) and calling methods through the control state.
 */
using System.Collections.Generic;

/// <summary>
/// Pops a number of values and pushes one value of a type (conversions, localloc, ldlen,
/// mkrefany, refanyval, refanytype, ldvirtftn, comparisons).
/// </summary>
internal sealed class ResultNode : JumpStep, ICodePoint
{
	private readonly IType m_resultType;
	private readonly int m_popCount;

	public ResultNode(int sequenceNumber, int nextSequence, IType resultType)
		: this(sequenceNumber, nextSequence, resultType, 1)
	{
	}

	public ResultNode(int sequenceNumber, int nextSequence, IType resultType, int popCount)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_resultType = resultType;
		m_popCount = popCount;
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		for (int i = 0; i < m_popCount; i++)
		{
			dataState.Load(UnspecifiedVariable.GetInstance());
		}

		dataState.Store(UnspecifiedVariable.GetInstance(), ObjectValueSet.UnknownValue(m_resultType));
	}
}

/// <summary>
/// newobj: pops the constructor's arguments, makes the new object, calls the constructor on it
/// and pushes it.
/// </summary>
internal sealed class NewObjectNode : JumpStep, ICodePoint
{
	private readonly IMethodReference m_constructor;
	private readonly IType m_type;
	private bool m_isValueType;

	public NewObjectNode(int sequenceNumber, int nextSequence, IMethodReference constructor, IType type)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_constructor = constructor;
		m_type = type;
	}

	public void SetValueType(bool isValueType)
	{
		m_isValueType = isValueType;
	}

	public StepKind Action
	{
		get { return StepKind.NewObject; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		List<IValueSet> arguments = CallHelper.PopArguments(dataState, m_constructor);
		ObjectValueSet created = ObjectValueSet.NewObject(m_type);
		dataState.IntermediateState["instance"] = created;
		dataState.IntermediateState["arguments"] = arguments;
		dataState.Store(UnspecifiedVariable.GetInstance(), created);
	}

	public override void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		if (m_constructor != null)
		{
			CallHelper.Call(controlState, stateAfterDataFlow, m_constructor, null, false);
		}

		base.ModelControlFlow(controlState, stateAfterDataFlow);
	}
}

/// <summary>
/// initobj: pops an address and stores a new value of the type in the variables it points to.
/// </summary>
internal sealed class TypeOperandNode : JumpStep, ICodePoint
{
	private readonly IType m_type;

	public TypeOperandNode(int sequenceNumber, int nextSequence, IType type)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_type = type;
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet address = dataState.Load(UnspecifiedVariable.GetInstance());
		if (address.References == null)
		{
			dataState.AddWarning(ZalriLio.Exceptions.Analysis.EngineWarning.UnknownTargetForInitObj);
			return;
		}

		foreach (IVariable target in address.References)
		{
			dataState.Store(target, ObjectValueSet.NewObject(m_type));
		}
	}
}

/// <summary>
/// newarr: pops the length and pushes a new array.
/// </summary>
internal sealed class ArrayAllocationNode : JumpStep, ICodePoint
{
	private readonly IType m_arrayType;

	public ArrayAllocationNode(int sequenceNumber, int nextSequence, IType arrayType)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_arrayType = arrayType;
	}

	public StepKind Action
	{
		get { return StepKind.NewObject; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.Store(UnspecifiedVariable.GetInstance(), ObjectValueSet.NewObject(m_arrayType));
	}
}

/// <summary>
/// ldnull: pushes the null value.
/// </summary>
internal sealed class NullNode : JumpStep, ICodePoint
{
	public NullNode(int sequenceNumber, int nextSequence)
		: base(sequenceNumber, new int[] { nextSequence })
	{
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		ObjectValueSet value = new ObjectValueSet(UnspecifiedVariable.GetInstance());
		value.Empty();
		value.Nullability = NullabilityState.IsNull;
		dataState.Store(UnspecifiedVariable.GetInstance(), value);
	}
}

/// <summary>
/// ldarga, ldloca, ldsflda: pushes the address of a variable.
/// </summary>
internal sealed class VariableLoadNode : JumpStep, ICodePoint
{
	private readonly IVariable m_variable;

	public VariableLoadNode(int sequenceNumber, int nextSequence, IVariable variable)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_variable = variable;
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		dataState.Store(UnspecifiedVariable.GetInstance(), CallHelper.AddressOf(m_variable));
	}
}

/// <summary>
/// ldfld, ldflda: pops the object and pushes the field's value or address; a null object throws
/// NullReferenceException.
/// </summary>
internal sealed class FieldAccessNode : JumpStep, ICodePoint
{
	private readonly IVariable m_field;
	private readonly IType m_nullReferenceType;
	private bool m_loadsAddress;

	public FieldAccessNode(int sequenceNumber, int nextSequence, IVariable field, IType nullReferenceType)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_field = field;
		m_nullReferenceType = nullReferenceType;
	}

	public void SetLoadsAddress(bool loadsAddress)
	{
		m_loadsAddress = loadsAddress;
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet instance = dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.IntermediateState["instance"] = instance;
		if (m_loadsAddress)
		{
			dataState.Store(UnspecifiedVariable.GetInstance(), CallHelper.AddressOf(m_field));
		}
		else
		{
			dataState.Store(UnspecifiedVariable.GetInstance(), dataState.Load(m_field));
		}
	}

	public override void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		if (stateAfterDataFlow != null)
		{
			StepHelper.ThrowIfMightBeNull(controlState, CallHelper.Intermediate(stateAfterDataFlow, "instance"), m_nullReferenceType, this);
		}

		base.ModelControlFlow(controlState, stateAfterDataFlow);
	}
}

/// <summary>
/// ldind, ldobj: pops an address and pushes the value of the variables it points to, or any
/// value of the type where they are not known.
/// </summary>
internal sealed class IndirectLoadNode : JumpStep, ICodePoint
{
	private readonly IType m_type;

	public IndirectLoadNode(int sequenceNumber, int nextSequence, IType type)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_type = type;
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet address = dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.Store(UnspecifiedVariable.GetInstance(), CallHelper.ValueAt(dataState, address, m_type));
	}
}

/// <summary>
/// ldelem, ldelema: pops the index and the array and pushes an element; a null array throws
/// NullReferenceException.
/// </summary>
internal sealed class ExceptionThrowNode : JumpStep, ICodePoint
{
	private readonly IType m_nullReferenceType;
	private bool m_loadsAddress;

	public ExceptionThrowNode(int sequenceNumber, int nextSequence, IType nullReferenceType)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_nullReferenceType = nullReferenceType;
	}

	public void SetLoadsAddress(bool loadsAddress)
	{
		m_loadsAddress = loadsAddress;
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		dataState.Load(UnspecifiedVariable.GetInstance());
		IValueSet array = dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.IntermediateState["array"] = array;

		IType elementType = null;
		ArrayElementType arrayType = array.BaseType as ArrayElementType;
		if (arrayType != null)
		{
			elementType = arrayType.ArrayOf;
		}

		ObjectValueSet element = ObjectValueSet.UnknownValue(elementType);
		if (m_loadsAddress)
		{
			element.Nullability = NullabilityState.NotNull;
		}

		dataState.Store(UnspecifiedVariable.GetInstance(), element);
	}

	public override void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		if (stateAfterDataFlow != null)
		{
			StepHelper.ThrowIfMightBeNull(controlState, CallHelper.Intermediate(stateAfterDataFlow, "array"), m_nullReferenceType, this);
		}

		base.ModelControlFlow(controlState, stateAfterDataFlow);
	}
}

/// <summary>
/// cpobj: pops the source and destination addresses and copies the value between the variables.
/// </summary>
internal sealed class CopyObjectNode : JumpStep, ICodePoint
{
	public CopyObjectNode(int sequenceNumber, int nextSequence)
		: base(sequenceNumber, new int[] { nextSequence })
	{
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet source = dataState.Load(UnspecifiedVariable.GetInstance());
		IValueSet destination = dataState.Load(UnspecifiedVariable.GetInstance());
		if (destination.References == null)
		{
			return;
		}

		IValueSet value = CallHelper.ValueAt(dataState, source, null);
		foreach (IVariable target in destination.References)
		{
			dataState.Store(target, value.Clone());
		}
	}
}

/// <summary>
/// dup: pushes the top of the stack again.
/// </summary>
internal sealed class PopNode : JumpStep, ICodePoint
{
	public PopNode(int sequenceNumber, int nextSequence)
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
		dataState.Store(UnspecifiedVariable.GetInstance(), value);
		dataState.Store(UnspecifiedVariable.GetInstance(), value.Clone());
	}
}

/// <summary>
/// Arithmetic and bitwise operations: pop two values and push a result of the first operand's
/// type (for operands of one type, their common type).
/// </summary>
internal sealed class BinaryOperationNode : JumpStep, ICodePoint
{
	private bool m_sameOperandTypes = true;

	public BinaryOperationNode(int sequenceNumber, int nextSequence)
		: base(sequenceNumber, new int[] { nextSequence })
	{
	}

	public void SetSameOperandTypes(bool sameOperandTypes)
	{
		m_sameOperandTypes = sameOperandTypes;
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet right = dataState.Load(UnspecifiedVariable.GetInstance());
		IValueSet left = dataState.Load(UnspecifiedVariable.GetInstance());
		IType resultType = left.BaseType;
		if (m_sameOperandTypes && dataState.TypeProvider != null && resultType != null && right.BaseType != null && !resultType.Equals(right.BaseType))
		{
			resultType = dataState.TypeProvider.CommonSuperTypeForTypes(resultType, right.BaseType);
		}

		dataState.Store(UnspecifiedVariable.GetInstance(), ObjectValueSet.UnknownValue(resultType));
	}
}

/// <summary>
/// box: pops a value and pushes the boxed object; a value of a generic parameter type is only
/// known to derive from the value-type base.
/// </summary>
internal sealed class TypeInitNode : JumpStep, ICodePoint
{
	private readonly IType m_boxType;
	private readonly IType m_baseType;

	public TypeInitNode(int sequenceNumber, int nextSequence, IType boxType, IType baseType)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_boxType = boxType;
		m_baseType = baseType;
	}

	public StepKind Action
	{
		get { return StepKind.NewObject; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		dataState.Load(UnspecifiedVariable.GetInstance());
		ObjectValueSet boxed;
		if (m_boxType is GenericTypeParameter || m_boxType is GenericMethodParameter)
		{
			boxed = ObjectValueSet.UnknownValue(m_baseType);
			boxed.Nullability = NullabilityState.NotNull;
		}
		else
		{
			boxed = ObjectValueSet.NewObject(m_boxType);
		}

		dataState.Store(UnspecifiedVariable.GetInstance(), boxed);
	}
}

/// <summary>
/// castclass, isinst: narrows the value to the type. castclass throws InvalidCastException for a
/// value that may be of another type; isinst pushes null for it instead.
/// </summary>
internal sealed class CastNode : JumpStep, ICodePoint
{
	private readonly IType m_castType;
	private readonly IType m_invalidCastType;
	private bool m_throwsOnFailure = true;

	public CastNode(int sequenceNumber, int nextSequence, IType castType, IType invalidCastType)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_castType = castType;
		m_invalidCastType = invalidCastType;
	}

	public void SetThrowsOnFailure(bool throwsOnFailure)
	{
		m_throwsOnFailure = throwsOnFailure;
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet value = dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.IntermediateState["castValue"] = value;

		ObjectValueSet narrowed = ObjectValueSet.TopOf(value.PossibleValuesOfType(m_castType, dataState.TypeProvider, false));
		ObjectValueSet others = ObjectValueSet.TopOf(value.PossibleValuesOfType(m_castType, dataState.TypeProvider, true));
		if (narrowed == null)
		{
			narrowed = ObjectValueSet.UnknownValue(m_castType);
		}
		else if (narrowed.IsEmpty && !narrowed.FiniteTypes)
		{
			narrowed = ObjectValueSet.UnknownValue(m_castType);
		}

		if (!m_throwsOnFailure && others != null && !others.IsEmpty)
		{
			narrowed.Nullability = narrowed.IsEmpty ? NullabilityState.IsNull : NullabilityState.MightBeNull;
		}

		dataState.Store(UnspecifiedVariable.GetInstance(), narrowed);
	}

	public override void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		if (m_throwsOnFailure && stateAfterDataFlow != null)
		{
			StepHelper.ThrowIfMightNotCast(controlState, stateAfterDataFlow, CallHelper.Intermediate(stateAfterDataFlow, "castValue"), m_castType, m_invalidCastType, this);
		}

		base.ModelControlFlow(controlState, stateAfterDataFlow);
	}
}

/// <summary>
/// ceq and cgt.un: pop two values and push an integer; compared with null, a value whose
/// nullness is known gives a known result (as "x == null" and "x != null" are compiled).
/// </summary>
internal sealed class CompareNode : JumpStep, ICodePoint
{
	private readonly IType m_resultType;
	private readonly bool m_trueWhenEqual;

	public CompareNode(int sequenceNumber, int nextSequence, IType resultType)
		: this(sequenceNumber, nextSequence, resultType, true)
	{
	}

	public CompareNode(int sequenceNumber, int nextSequence, IType resultType, bool trueWhenEqual)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_resultType = resultType;
		m_trueWhenEqual = trueWhenEqual;
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet right = dataState.Load(UnspecifiedVariable.GetInstance());
		IValueSet left = dataState.Load(UnspecifiedVariable.GetInstance());
		ObjectValueSet result = ObjectValueSet.UnknownValue(m_resultType);

		int equal = CallHelper.NullEquality(left, right);
		if (equal != 0)
		{
			bool isTrue = (equal > 0) == m_trueWhenEqual;
			result.Nullability = isTrue ? NullabilityState.NotNull : NullabilityState.IsNull;
		}

		// Compared with null: the result tells whether the other value (and the variable it was
		// read from) is null, which a branch on the result can use.
		IValueSet compared = StepHelper.NullabilityOf(right) == NullabilityState.IsNull ? left : StepHelper.NullabilityOf(left) == NullabilityState.IsNull ? right : null;
		if (compared != null && compared.Source != null)
		{
			result.SourceValueSet = compared.Clone();
			result.SetKeyPresence("NullSourceMeansTrue", m_trueWhenEqual ? Presence.Present : Presence.Absent);
		}

		dataState.Store(UnspecifiedVariable.GetInstance(), result);
	}
}

/// <summary>
/// brfalse, brtrue: pops a value and goes to one point when it is zero (or null) and to the
/// other when not; a value known to be one or the other goes one way only when the options
/// eliminate code branches.
/// </summary>
internal sealed class ConditionalBranchNode : JumpStep, ICodePoint
{
	private readonly int m_whenZero;
	private readonly int m_whenNotZero;

	public ConditionalBranchNode(int sequenceNumber, int whenZero, int whenNotZero)
		: base(sequenceNumber, new int[] { whenZero, whenNotZero })
	{
		m_whenZero = whenZero;
		m_whenNotZero = whenNotZero;
	}

	public StepKind Action
	{
		get { return StepKind.Branch; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		dataState.IntermediateState["condition"] = dataState.Load(UnspecifiedVariable.GetInstance());
	}

	public override void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		if (stateAfterDataFlow == null)
		{
			base.ModelControlFlow(controlState, stateAfterDataFlow);
			return;
		}

		IValueSet condition = CallHelper.Intermediate(stateAfterDataFlow, "condition");
		bool eliminate = controlState.Options != null && controlState.Options.EliminateCodeBranches;
		if (eliminate)
		{
			NullabilityState known = StepHelper.NullabilityOf(condition);
			if (known == NullabilityState.IsNull)
			{
				controlState.AddFollowingSequenceNumbers(new int[] { m_whenZero });
				return;
			}

			if (known == NullabilityState.NotNull)
			{
				controlState.AddFollowingSequenceNumbers(new int[] { m_whenNotZero });
				return;
			}
		}

		// The variable tested, and whether it is null when the condition is true (non-zero).
		IVariable tested = null;
		bool nullWhenTrue = false;
		ObjectValueSet value = ObjectValueSet.TopOf(condition);
		if (value != null && value.SourceValueSet != null && value.SourceValueSet.Source != null)
		{
			tested = value.SourceValueSet.Source;
			nullWhenTrue = value.KeyPresence("NullSourceMeansTrue") == Presence.Present;
		}
		else if (value != null && value.Source != null)
		{
			tested = value.Source;
		}

		if (tested == null || stateAfterDataFlow.ValueForVariable(tested) == null)
		{
			base.ModelControlFlow(controlState, stateAfterDataFlow);
			return;
		}

		Follow(controlState, stateAfterDataFlow, tested, m_whenZero, nullWhenTrue ? NullabilityState.NotNull : NullabilityState.IsNull, eliminate);
		Follow(controlState, stateAfterDataFlow, tested, m_whenNotZero, nullWhenTrue ? NullabilityState.IsNull : NullabilityState.NotNull, eliminate);
	}

	/// <summary>
	/// Goes on to the point with the tested variable known to be null or not; a branch the
	/// variable's value rules out is left out when the options eliminate code branches.
	/// </summary>
	private static void Follow(IControlState controlState, IDataFlowState stateAfterDataFlow, IVariable tested, int target, NullabilityState nullability, bool eliminate)
	{
		IDataFlowState refined = stateAfterDataFlow.CreateFollowingState();
		IValueSet current = refined.Load(tested).Clone();
		NullabilityState known = StepHelper.NullabilityOf(current);
		if (eliminate && known != NullabilityState.MightBeNull && known != nullability)
		{
			return;
		}

		ObjectValueSet top = ObjectValueSet.TopOf(current);
		if (top != null)
		{
			top.Nullability = nullability;
		}

		refined.Store(tested, current);
		controlState.AddCustomSequence(target, controlState, refined);
	}
}

/// <summary>
/// beq, bne.un: pops two values and goes to one point when they are equal and to the other when
/// not; compared with null, a value of known nullness goes one way only when the options
/// eliminate code branches.
/// </summary>
internal sealed class BranchIfNode : JumpStep, ICodePoint
{
	private readonly int m_whenEqual;
	private readonly int m_whenNotEqual;

	public BranchIfNode(int sequenceNumber, int whenEqual, int whenNotEqual)
		: base(sequenceNumber, new int[] { whenEqual, whenNotEqual })
	{
		m_whenEqual = whenEqual;
		m_whenNotEqual = whenNotEqual;
	}

	public StepKind Action
	{
		get { return StepKind.Branch; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		IValueSet right = dataState.Load(UnspecifiedVariable.GetInstance());
		IValueSet left = dataState.Load(UnspecifiedVariable.GetInstance());
		dataState.IntermediateState["equality"] = CallHelper.NullEquality(left, right);
	}

	public override void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		if (stateAfterDataFlow != null && controlState.Options != null && controlState.Options.EliminateCodeBranches)
		{
			object equality;
			if (stateAfterDataFlow.IntermediateState.TryGetValue("equality", out equality) && (int)equality != 0)
			{
				controlState.AddFollowingSequenceNumbers(new int[] { (int)equality > 0 ? m_whenEqual : m_whenNotEqual });
				return;
			}
		}

		base.ModelControlFlow(controlState, stateAfterDataFlow);
	}
}

/// <summary>
/// call, callvirt: pops the arguments (and the object for an instance method), calls the method
/// through the control state and pushes its result. A callvirt on an object that may be null
/// throws NullReferenceException.
/// </summary>
internal sealed class MethodCallNode : JumpStep, ICodePoint
{
	private readonly IMethodReference m_method;
	private readonly IType m_owner;
	private readonly IType m_nullReferenceType;
	private bool m_isVirtual;
	private bool m_isConstrained;

	public MethodCallNode(int sequenceNumber, int nextSequence, IMethodReference method, IType owner, IType nullReferenceType)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_method = method;
		m_owner = owner;
		m_nullReferenceType = nullReferenceType;
	}

	public void SetIsVirtual(bool isVirtual)
	{
		m_isVirtual = isVirtual;
	}

	public void SetIsConstrained(bool isConstrained)
	{
		m_isConstrained = isConstrained;
	}

	public IMethodReference Method
	{
		get { return m_method; }
	}

	public StepKind Action
	{
		get { return StepKind.Call; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		dataState.IntermediateState["arguments"] = CallHelper.PopArguments(dataState, m_method);
		IValueSet instance = null;
		if (!CallHelper.IsStatic(m_method))
		{
			instance = dataState.Load(UnspecifiedVariable.GetInstance());
			if (m_isConstrained)
			{
				// The object is passed by address; the call is made on the value it points to.
				instance = CallHelper.ValueAt(dataState, instance, m_owner);
				ObjectValueSet top = ObjectValueSet.TopOf(instance);
				if (top != null)
				{
					top.Nullability = NullabilityState.NotNull;
				}
			}
		}

		dataState.IntermediateState["instance"] = instance;
	}

	public override void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		if (stateAfterDataFlow != null && m_isVirtual && !m_isConstrained)
		{
			StepHelper.ThrowIfMightBeNull(controlState, CallHelper.Intermediate(stateAfterDataFlow, "instance"), m_nullReferenceType, this);
		}

		if (m_method != null)
		{
			CallHelper.Call(controlState, stateAfterDataFlow, m_method, StepHelper.IsVoid(m_method.ReturnType) ? null : UnspecifiedVariable.GetInstance(), m_isVirtual);
		}

		base.ModelControlFlow(controlState, stateAfterDataFlow);
	}
}

/// <summary>
/// calli: pops the function pointer and the arguments and pushes any value of the return type.
/// </summary>
internal sealed class IndirectCallNode : JumpStep, ICodePoint
{
	private readonly int m_argumentCount;
	private readonly IType m_returnType;

	public IndirectCallNode(int sequenceNumber, int nextSequence, int argumentCount, IType returnType)
		: base(sequenceNumber, new int[] { nextSequence })
	{
		m_argumentCount = argumentCount;
		m_returnType = returnType;
	}

	public StepKind Action
	{
		get { return StepKind.Call; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		for (int i = 0; i <= m_argumentCount; i++)
		{
			dataState.Load(UnspecifiedVariable.GetInstance());
		}

		if (!StepHelper.IsVoid(m_returnType))
		{
			dataState.Store(UnspecifiedVariable.GetInstance(), ObjectValueSet.UnknownValue(m_returnType));
		}
	}
}

/// <summary>
/// jmp: leaves the method for another with the same arguments; what that method throws and
/// returns is what this one throws and returns.
/// </summary>
internal sealed class VirtualCallNode : ICodePoint
{
	private readonly int m_sequenceNumber;
	private readonly IMethodReference m_method;
	private readonly IMethodReference m_target;
	private readonly IVariable m_thisContext;

	public VirtualCallNode(int sequenceNumber, IMethodReference method, IMethodReference target, IVariable thisContext)
	{
		m_sequenceNumber = sequenceNumber;
		m_method = method;
		m_target = target;
		m_thisContext = thisContext;
	}

	public int SequenceNumber
	{
		get { return m_sequenceNumber; }
	}

	public StepKind Action
	{
		get { return StepKind.Call; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		List<IValueSet> arguments = new List<IValueSet>();
		foreach (IVariable parameter in m_method.Parameters)
		{
			arguments.Add(dataState.Load(parameter));
		}

		dataState.IntermediateState["arguments"] = arguments;
		dataState.IntermediateState["instance"] = CallHelper.IsStatic(m_target) ? null : dataState.Load(m_thisContext);
	}

	public void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		bool returnsValue = !StepHelper.IsVoid(m_target.ReturnType);
		CallHelper.Call(controlState, stateAfterDataFlow, m_target, returnsValue ? UnspecifiedVariable.GetInstance() : null, false);
		if (stateAfterDataFlow != null)
		{
			controlState.ReturnValue(returnsValue ? stateAfterDataFlow.Load(UnspecifiedVariable.GetInstance()) : null, stateAfterDataFlow);
		}
	}
}

/// <summary>
/// The point before the first instruction: locals start as zero (null), and the this pointer
/// holds any object of the declaring type unless the analysis gave it a value.
/// </summary>
internal sealed class EntryNode : ICodePoint
{
	/// <summary>
	/// No IL offset is negative, so the entry point never shares a number with an instruction.
	/// </summary>
	public const int EntrySequenceNumber = -1;

	private readonly int m_firstInstruction;
	private readonly List<IVariable> m_locals;
	private readonly IVariable m_thisContext;

	public EntryNode(int firstInstruction, IEnumerable<IVariable> locals, IVariable thisContext)
	{
		m_firstInstruction = firstInstruction;
		m_locals = new List<IVariable>(locals);
		m_thisContext = thisContext;
	}

	public int SequenceNumber
	{
		get { return EntrySequenceNumber; }
	}

	/// <summary>
	/// The variable of the this pointer, or null for a static method.
	/// </summary>
	public IVariable ThisVariable
	{
		get { return m_thisContext; }
	}

	public StepKind Action
	{
		get { return StepKind.Next; }
	}

	public void ModelDataFlow(IDataFlowState dataState)
	{
		foreach (IVariable local in m_locals)
		{
			ObjectValueSet zero = new ObjectValueSet(local);
			zero.Empty();
			zero.Nullability = NullabilityState.IsNull;
			dataState.Store(local, zero);
		}

		if (m_thisContext != null && dataState.ValueForVariable(m_thisContext) == null)
		{
			dataState.Store(m_thisContext, m_thisContext.CreateValue());
		}
	}

	public void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
	{
		controlState.AddFollowingSequenceNumbers(new int[] { m_firstInstruction });
	}
}

/// <summary>
/// What the call nodes share: popping arguments, addresses, and making the call.
/// </summary>
internal static class CallHelper
{
	public static bool IsStatic(IMethodReference method)
	{
		ZalriLio.Exceptions.Engine.IClassMethod classMethod = method as ZalriLio.Exceptions.Engine.IClassMethod;
		return classMethod != null && classMethod.IsStatic;
	}

	/// <summary>
	/// Pops one value per parameter and returns them in parameter order.
	/// </summary>
	public static List<IValueSet> PopArguments(IDataFlowState dataState, IMethodReference method)
	{
		List<IValueSet> arguments = new List<IValueSet>();
		if (method == null || method.Parameters == null)
		{
			return arguments;
		}

		foreach (IVariable parameter in method.Parameters)
		{
			arguments.Add(null);
		}

		for (int i = arguments.Count - 1; i >= 0; i--)
		{
			arguments[i] = dataState.Load(UnspecifiedVariable.GetInstance());
		}

		return arguments;
	}

	public static IValueSet Intermediate(IDataFlowState dataState, string key)
	{
		object value;
		if (dataState.IntermediateState.TryGetValue(key, out value))
		{
			return value as IValueSet;
		}

		return null;
	}

	/// <summary>
	/// Calls the method with the instance and arguments the data flow popped; without a data state
	/// (the predecessor pass) only the call itself is reported.
	/// </summary>
	public static void Call(IControlState controlState, IDataFlowState dataState, IMethodReference method, IVariable returnVariable, bool isVirtual)
	{
		IValueSet instance = null;
		IEnumerable<IValueSet> arguments = new IValueSet[0];
		if (dataState != null)
		{
			instance = Intermediate(dataState, "instance");
			object stored;
			if (dataState.IntermediateState.TryGetValue("arguments", out stored) && stored != null)
			{
				arguments = (IEnumerable<IValueSet>)stored;
			}
		}

		controlState.CallMethod(method, instance, arguments, dataState, returnVariable, isVirtual);
	}

	public static ObjectValueSet AddressOf(IVariable variable)
	{
		ObjectValueSet address = ObjectValueSet.UnknownValue(variable.BaseType);
		address.Nullability = NullabilityState.NotNull;
		address.References = new IVariable[] { variable };
		return address;
	}

	/// <summary>
	/// The value held by the variables an address points to, or any value of the type.
	/// </summary>
	public static IValueSet ValueAt(IDataFlowState dataState, IValueSet address, IType type)
	{
		IValueSet result = null;
		if (address != null && address.References != null)
		{
			foreach (IVariable target in address.References)
			{
				IValueSet value = dataState.Load(target);
				if (result == null)
				{
					result = value.Clone();
				}
				else
				{
					result.CombineWith(value, dataState.TypeProvider);
				}
			}
		}

		return result ?? ObjectValueSet.UnknownValue(type ?? (address == null ? null : address.BaseType));
	}

	/// <summary>
	/// 1 when two values are both null, -1 when one is null and the other is not, 0 when unknown.
	/// </summary>
	public static int NullEquality(IValueSet left, IValueSet right)
	{
		NullabilityState l = StepHelper.NullabilityOf(left);
		NullabilityState r = StepHelper.NullabilityOf(right);
		if (l == NullabilityState.IsNull && r == NullabilityState.IsNull)
		{
			return 1;
		}

		if ((l == NullabilityState.IsNull && r == NullabilityState.NotNull) || (l == NullabilityState.NotNull && r == NullabilityState.IsNull))
		{
			return -1;
		}

		return 0;
	}
}
