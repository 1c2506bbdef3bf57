/*
 * Models the write accessor: no return type, one int32 index per dimension, then the value to
 * store.
 */
using System.Collections.Generic;

sealed internal class SetMethod : ArrayMethodBase
{
    public SetMethod(ArrayElementType arrayType, IType int32Type, ITypeResolver typeResolver)
        : base(arrayType, int32Type, typeResolver)
    {
    }

    public override string MethodName
    {
        get
        {
            return "Set";
        }
    }

    public override IType ReturnType
    {
        get
        {
            // Null here means the method yields no value.
            return null;
        }
    }

    public override IEnumerable<IVariable> Parameters
    {
        get
        {
            // One slot beyond the indices holds the value; rank 2 gives indices 0 and 1, then the
            // value at position 2.
            IVariable[] parameters = new IVariable[arrayType.Dimensions + 1];
            for (int i = 0; i < arrayType.Dimensions; i++)
            {
                parameters[i] = new ArrayIndexParameter(i, int32Type);
            }
            // The value parameter is typed with the element type, not int32.
            parameters[arrayType.Dimensions] = new ArrayIndexParameter(arrayType.Dimensions, arrayType.ArrayOf);
            return parameters;
        }
    }
}
