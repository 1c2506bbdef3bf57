/*
 * Builds method signatures that compare by value, from a name, an optional return type and an
 * ordered list of parameter types. It also defines a type-bound variable whose fresh value is a
 * non-null object value set. All three public MethodSignature constructors pass into one private
 * constructor, which copies the parameter types out of an enumerator. ParameterTypeEnumerator
 * turns a sequence of variables into their base types for that constructor. Equality and the
 * cached hash both rely on the name, return type and parameter list staying unchanged after
 * construction.
 */
using System;
using System.Collections.Generic;

internal sealed class MethodSignature
{
    private readonly string m_name;
    /// <summary>
    /// Filled once in the constructor and never changed afterwards, which keeps the cached hash
    /// code valid.
    /// </summary>
    private readonly List<IType> m_parameterTypes;
    private readonly IType m_returnType;
    /// <summary>
    /// Set once GetHashCode has stored its result in m_hashCode, so later calls return the stored
    /// value.
    /// </summary>
    private      bool  m_hashCodeComputed;
    private      int   m_hashCode;

    /// <summary>
    /// Takes the name, return type and parameters from an existing method reference, reducing each
    /// parameter to its base type through ParameterTypeEnumerator.
    /// </summary>
    public
    MethodSignature(
        IMethodReference template
        ) :
        this(
        template.MethodName,
        template.ReturnType,
        new ParameterTypeEnumerator(template.Parameters)
        )
    {
    }

    public
    MethodSignature(
        string name,
        IType returnType,
        IEnumerable<IVariable> parameterVariables
        ) :
        this(
        name,
        returnType,
        new ParameterTypeEnumerator(parameterVariables)
        )
    {
    }

    public
    MethodSignature(
        string name,
        IType returnType,
        IEnumerable<IType> parameterTypes
        ) :
        this(
        name,
        returnType,
        parameterTypes.GetEnumerator()
        )
    {
    }

    /// <summary>
    /// Every public constructor ends here. A null name or enumerator throws ArgumentNullException,
    /// while a null returnType is accepted and handled as its own case by Equals.
    /// </summary>
    private
    MethodSignature(
        string name,
        IType returnType,
        IEnumerator<IType> parameterTypes
        )
    {
        if (name == null)
        {
            throw new ArgumentNullException(
                "name",
                ZalriLio.Exceptions.Strings.ExceptionMessages.bO()
                );
        }

        if (parameterTypes == null)
        {
            throw new ArgumentNullException(
                "parameterTypes",
                ZalriLio.Exceptions.Strings.ExceptionMessages.aQ()
                );
        }

        // Interning lets equal names share one string instance, while Equals still compares names
        // by value through the string inequality operator.
        this.m_name = string.Intern( name );

        this.m_parameterTypes = new List<IType>();
        this.m_returnType = returnType;

        // The enumerator is rewound before copying, so the list starts at the first parameter.
        parameterTypes.Reset();
        while ( parameterTypes.MoveNext() )
        {
            this.m_parameterTypes.Add( parameterTypes.Current );
        }
    }

    public
    override bool
    Equals(
        object obj
        )
    {
        MethodSignature other = obj as MethodSignature;
        if ( other == null )
        {
            return false;
        }

        if ( other.m_name != m_name )
        {
            return false;
        }

        // Counts are checked first because the loop below stops at the shorter list and would
        // otherwise accept a signature whose parameters are only a prefix of the other's.
        if ( other.m_parameterTypes.Count != this.m_parameterTypes.Count )
        {
            return false;
        }

        // Return types match only when both are null, or both are non-null and Equals holds.
        if (
            (
                (this.m_returnType == null)
                !=
                (other.m_returnType == null)
            )
           )
        {
            return false;
        }

        if ( other.m_returnType != null )
        {
            if ( false == other.m_returnType.Equals( this.m_returnType ) )
            {
                return false;
            }
        }

        // Parameters are compared pairwise in order, so (int, string) is not equal to (string,
        // int).
        IEnumerator<IType> currentTypes = this.m_parameterTypes.GetEnumerator();
        IEnumerator<IType> otherTypes = other.m_parameterTypes.GetEnumerator();
        while (
            currentTypes.MoveNext()
            &&
            otherTypes.MoveNext()
            )
        {
            if ( !currentTypes.Current.Equals( otherTypes.Current ) )
            {
                return false;
            }
        }

        return true;
    }

    public
    override int
    GetHashCode()
    {
        if ( this.m_hashCodeComputed )
        {
            return this.m_hashCode;
        }

        // The name, the return type and every parameter type are combined by XOR, so the hash
        // ignores parameter order: (int, string) and (string, int) get the same hash, and Equals
        // still tells them apart.
        this.m_hashCode = m_name.GetHashCode();
        
        if ( this.m_returnType != null )
        {
            this.m_hashCode ^= this.m_returnType.GetHashCode();
        }
        
        foreach ( IType parameterType in this.m_parameterTypes )
        {
            this.m_hashCode ^= parameterType.GetHashCode();
        }
        
        // Caching is sound because none of the fields that feed the hash change after
        // construction.
        this.m_hashCodeComputed = true;

        return this.m_hashCode;
    }

    /// <summary>
    /// Wraps an enumerator over variables and yields each variable's BaseType, so variable lists
    /// can feed the private IType-enumerator constructor. MoveNext, Reset and Dispose pass straight
    /// through to the wrapped enumerator.
    /// </summary>
    private class ParameterTypeEnumerator : IEnumerator<IType>
    {
        private readonly IEnumerator<IVariable> m_variables;

        public
        ParameterTypeEnumerator(
            IEnumerable<IVariable> variables
            )
        {
            this.m_variables = variables.GetEnumerator();
        }

        #region IEnumerator<IType> Members

        IType IEnumerator<IType>.Current
        {
            get
            {
                return this.m_variables.Current.BaseType;
            }
        }

        #endregion

        #region IDisposable Members

        public
        void
        Dispose()
        {
            this.m_variables.Dispose();
        }

        #endregion

        #region IEnumerator Members

        public
        bool
        MoveNext()
        {
            return this.m_variables.MoveNext();
        }

        public
        void
        Reset()
        {
            this.m_variables.Reset();
        }

        public
        object
        Current
        {
            get
            {
                return this.m_variables.Current.BaseType;
            }
        }

        #endregion
    }
}

/// <summary>
/// A variable standing for a value of one type, whose equality depends on baseType alone.
/// </summary>
internal sealed class TypeVariable : IVariable
{
    private IType baseType;

    public
    TypeVariable(
        IType baseType
        )
    {
        this.baseType = baseType;
    }

    public
    bool
    StoreInClone
    {
        get
        {
            return false;
        }
    }

    public
    IType
    BaseType
    {
        get
        {
            return baseType;
        }
    }

    /// <summary>
    /// A fresh value is an object value set marked NotNull, with FiniteTypes cleared and
    /// SetKeyPresence called with "ThisPointerKey" and 0.
    /// </summary>
    public
    IValueSet
    CreateValue()
    {
        ObjectValueSet valueSet = new ObjectValueSet(this);
        valueSet.Nullability = NullabilityState.NotNull;
        valueSet.FiniteTypes = false;
        valueSet.SetKeyPresence( "ThisPointerKey", 0 );
        return valueSet;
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
        // Binding to another type returns a new variable and leaves this one unchanged.
        return new TypeVariable( bindTo );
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

    public
    override bool
    Equals(
        object obj
        )
    {
        // Same reference is equal at once. Otherwise two instances are equal when object.Equals
        // finds their base types equal, which also counts two null base types as equal.
        if ( (object)this == obj )
        {
            return true;
        }

        TypeVariable rhs = obj as TypeVariable;
        if ( rhs == null )
        {
            return false;
        }
        
        return object.Equals( this.baseType, rhs.baseType );
    }

    public
    override Int32
    GetHashCode()
    {
        return unchecked( 16695275 ^ this.baseType.GetHashCode() );
    }
}
