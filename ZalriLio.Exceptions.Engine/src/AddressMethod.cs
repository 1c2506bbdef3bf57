/*
 * Models the accessor that yields an element's address: it returns a reference to the array's
 * element type and takes one int32 index per dimension.
 */
using System.Collections.Generic;

sealed internal class AddressMethod : ArrayMethodBase
{
    public AddressMethod(ArrayElementType arrayType, IType int32Type, ITypeResolver typeResolver)
        : base(arrayType, int32Type, typeResolver)
    {
    }

    public override string MethodName
    {
        get
        {
            return "Address";
        }
    }

    public override IType ReturnType
    {
        get
        {
            return new ReferenceTypeModel(arrayType.ArrayOf);
        }
    }

    public override IEnumerable<IVariable> Parameters
    {
        get
        {
            // One slot per dimension; a rank-2 array gets index parameters 0 and 1.
            IVariable[] parameters = new IVariable[arrayType.Dimensions];
            for (int i = 0; i < arrayType.Dimensions; i++)
            {
                parameters[i] = new ArrayIndexParameter(i, int32Type);
            }
            return parameters;
        }
    }
}
