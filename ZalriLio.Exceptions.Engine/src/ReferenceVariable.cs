/*
 * A single shared variable, reached through GetInstance, whose base type comes from
 * ObjectTypeFallback and whose values are StackedValueSets built over it; it supplies no default
 * value, and binding it to another type throws.
 */
using System;

internal sealed class ReferenceVariable : IVariable
{
    private static ReferenceVariable instance = new ReferenceVariable();

    /// <summary>
    /// The private constructor keeps the static instance the only object of this class.
    /// </summary>
    private
    ReferenceVariable()
    {
    }

    public
    static
    ReferenceVariable
    GetInstance()
    {
        return instance;
    }

    public
    bool
    StoreInClone
    {
        get
        {
            return true;
        }
    }

    public
    IType
    BaseType
    {
        get
        {
            return ObjectTypeFallback.GetInstance();
        }
    }

    public
    IValueSet
    CreateValue()
    {
        return new StackedValueSet( this );
    }

    public
    IValueSet
    LoadDefaultValue(
        ITypeProvider typeProvider
        )
    {
        return null;
    }

    public
    IVariable
    NewVariableByBindingType(
        IType bindTo
        )
    {
        // Always throws, so generic binding must not be routed to this shared variable.
        throw new System.InvalidOperationException();
    }

    public
    bool
    IsVolatile
    {
        get
        {
            return false;
        }
    }
}
