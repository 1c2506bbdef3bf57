/// <summary>
/// Variables the analysis keeps values in that the code does not name.
/// </summary>
internal static class ValueKeys
{
	private static readonly ExceptionSlot exceptionVariable = new ExceptionSlot();

	/// <summary>
	/// Holds the exception being thrown while control looks for its handler: one value, not a
	/// stack, so it leaves the depth of the caught-exception stack as it is.
	/// </summary>
	public static IVariable ExceptionVariable()
	{
		return exceptionVariable;
	}

	private sealed class ExceptionSlot : IVariable
	{
		public IType BaseType
		{
			get { return ObjectTypeFallback.GetInstance(); }
		}

		public IVariable NewVariableByBindingType(IType bindTo)
		{
			throw new System.InvalidOperationException();
		}

		public IValueSet CreateValue()
		{
			return new ObjectValueSet(this);
		}

		public bool StoreInClone
		{
			get { return false; }
		}

		public IValueSet LoadDefaultValue(ITypeProvider typeProvider)
		{
			return null;
		}

		public bool IsVolatile
		{
			get { return false; }
		}
	}
}
