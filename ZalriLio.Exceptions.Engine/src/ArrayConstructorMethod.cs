/*
 * Describes the runtime-implemented constructor of an array type. Its parameters are one Int32 per
 * dimension, followed by one more Int32 per dimension when lower bounds are specified.
 */
using System.Collections.Generic;

internal sealed class ArrayConstructorMethod : ArrayMethodBase
{
	private readonly bool specifiesLowerBound;

	public ArrayConstructorMethod(bool specifiesLowerBound, ArrayElementType arrayType, IType int32Type, ITypeResolver typeResolver)
		: base(arrayType, int32Type, typeResolver)
	{
		this.specifiesLowerBound = specifiesLowerBound;
	}

	public override string MethodName
	{
		get { return ".ctor"; }
	}

	public override IType ReturnType
	{
		get { return null; }
	}

	public override IEnumerable<IVariable> Parameters
	{
		get
		{
			int rank = arrayType.Dimensions;
			// Rank 2 with lower bounds gives four parameters: indices 0 and 1 from the first loop,
			// 2 and 3 from the second.
			IVariable[] parameters = new IVariable[specifiesLowerBound ? rank * 2 : rank];
			for (int index = 0; index < rank; index++)
			{
				parameters[index] = new ArrayIndexParameter(index, int32Type);
			}

			if (specifiesLowerBound)
			{
				for (int index = 0; index < rank; index++)
				{
					parameters[index + rank] = new ArrayIndexParameter(index + rank, int32Type);
				}
			}
			return parameters;
		}
	}

	public override bool Equals(IMethodReference method)
	{
		ArrayConstructorMethod other = method as ArrayConstructorMethod;
		if (other == null)
		{
			return false;
		}

		// Two constructors of the same array type differ when only one takes lower bounds; the
		// base check then compares name and array type.
		if (other.specifiesLowerBound != specifiesLowerBound)
		{
			return false;
		}

		if (!base.Equals(method))
		{
			return false;
		}
		return true;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode() ^ specifiesLowerBound.GetHashCode();
	}
}
