/// <summary>
/// What several code points do alike: read what is known about a value, and raise the
/// exceptions an instruction throws by itself when the options ask for them.
/// </summary>
internal static class StepHelper
{
	public static NullabilityState NullabilityOf(IValueSet value)
	{
		ObjectValueSet top = ObjectValueSet.TopOf(value);
		return top == null ? NullabilityState.MightBeNull : top.Nullability;
	}

	/// <summary>
	/// A NullReferenceException from the point when the value may be null and the options detect them.
	/// </summary>
	public static void ThrowIfMightBeNull(IControlState controlState, IValueSet value, IType nullReferenceType, ICodePoint point)
	{
		if (value == null || nullReferenceType == null || NullabilityOf(value) == NullabilityState.NotNull)
		{
			return;
		}

		if (controlState.Options == null || !controlState.Options.DetectNullReferenceExceptions)
		{
			return;
		}

		controlState.ThrowException(new ExceptionValue(ObjectValueSet.NewObject(nullReferenceType), point), false);
	}

	/// <summary>
	/// An InvalidCastException from the point when a value that is not null may not be of the type
	/// and the options detect them.
	/// </summary>
	public static void ThrowIfMightNotCast(IControlState controlState, IDataFlowState dataState, IValueSet value, IType castType, IType invalidCastType, ICodePoint point)
	{
		if (value == null || castType == null || invalidCastType == null || NullabilityOf(value) == NullabilityState.IsNull)
		{
			return;
		}

		if (controlState.Options == null || !controlState.Options.DetectInvalidCastExceptions)
		{
			return;
		}

		ObjectValueSet others = ObjectValueSet.TopOf(value.PossibleValuesOfType(castType, dataState.TypeProvider, true));
		if (others != null && !others.IsEmpty)
		{
			controlState.ThrowException(new ExceptionValue(ObjectValueSet.NewObject(invalidCastType), point), false);
		}
	}

	public static bool IsVoid(IType type)
	{
		return type == null || type is TypeCatalog;
	}
}
