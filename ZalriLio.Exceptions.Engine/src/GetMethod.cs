/*
 * Models the read accessor, which returns the element type itself and takes one int32 index per
 * dimension.
 */
using System.Collections.Generic;

sealed internal class GetMethod : ArrayMethodBase
{
    public GetMethod(ArrayElementType arrayType, IType int32Type, ITypeResolver typeResolver)
        : base(arrayType, int32Type, typeResolver)
    {
    }

    public override string MethodName
    {
        get { return "Get"; }
    }

    public override IType ReturnType
    {
        get { return arrayType.ArrayOf; }
    }

    public override IEnumerable<IVariable> Parameters
    {
        get
        {
            // A rank-3 array gets three int32 index parameters, numbered 0 to 2.
            IVariable[] parameters = new IVariable[arrayType.Dimensions];
            for (int i = 0; i < arrayType.Dimensions; i++)
            {
                parameters[i] = new ArrayIndexParameter(i, int32Type);
            }
            return parameters;
        }
    }
}
