/*
 * Builds constructed types from a generic class definition read through Mono.Cecil. An instance is
 * built by wrapping this class and its arguments in a TypeArgumentList and passing it to the
 * resolver's Intern. Binding looks up each declared generic parameter in a dictionary, in
 * declaration order, and instantiates with the results. Method binding reuses that bound type.
 */
using System.Collections.Generic;
using Mono.Cecil;
using ZalriLio.Exceptions.Code.Interfaces;
using ZalriLio.Exceptions.Strings;

internal class OpenGenericClass : CecilClass, IGenericType<IType>, IBindableType, IType, IDescribedObject
{
    private readonly int typeParams;

    internal OpenGenericClass(TypeDefinition definition, ITypeResolver typeResolver, string assemblyName)
        : base(definition, typeResolver, assemblyName)
    {
        // The generic parameter count is stored once here and later used as the list capacity when
        // binding.
        this.typeParams = definition.GenericParameters.Count;
    }

    internal OpenGenericClass(TypeDefinition definition, ITypeResolver typeResolver)
        : this(definition, typeResolver, string.Intern(definition.Module.Assembly.Name.FullName))
    {
    }

    public int NumberOfTypeParameters
    {
        get { return typeParams; }
    }

    public IType InstanceWithTypeParameters(IEnumerable<IType> parameters)
    {
        return TypeResolver().Intern(new TypeArgumentList(this, parameters));
    }

    public IType TypeByBindingParameters(IDictionary<IType, IType> bindings)
    {
        try
        {
            List<IType> newParameters = new List<IType>(this.typeParams);
            foreach(GenericParameter parameter in this.Definition().GenericParameters)
            {
                // The key is a new GenericTypeParameter built from the parameter's full name and
                // position, so the lookup relies on that type's equality. If a parameter has no
                // entry, the dictionary throws KeyNotFoundException.
                newParameters.Add(bindings[new GenericTypeParameter(parameter.FullName, parameter.Position)]);
            }
            IType result = this.InstanceWithTypeParameters(newParameters);
            return result;
        }
        catch (KeyNotFoundException kex)
        {
            // The failed lookup is kept as the inner exception.
            throw new System.InvalidOperationException(ExceptionMessages.CantFindTypeBindingParameter, kex);
        }
    }

    public IMethodReference MethodByBindingParameters(IMethodReference method, IDictionary<IType, IType> bindings)
    {
        // The cast throws InvalidCastException if the bound type is not a TypeArgumentList.
        return new MethodInstantiation((TypeArgumentList) this.TypeByBindingParameters(bindings), method);
    }
}
