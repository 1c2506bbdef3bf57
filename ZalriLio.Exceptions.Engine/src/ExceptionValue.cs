/*
 * ExceptionValue describes an exception that can escape a method: the values it may throw, the
 * method it leaves, the code point that throws it, and the exceptions it came from. Each
 * constructor normalises the thrown value set. When the types are not finite, a copy has its
 * Interfaces cleared, and AsThrown then reduces the set to its object view. Equality and hashing
 * use the thrown values, the method and the point's sequence number, and ignore sources. The hash
 * is cached, and ApplySubstitution resets that cache. Source packs the method and point into a
 * ThrowLocation, which compares by method reference and sequence number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

internal sealed class ExceptionValue : IEquatable<ExceptionValue>
{
    /// <summary>
    /// May be the same instance held by other ExceptionValue objects, because the copying
    /// constructors take it over without cloning.
    /// </summary>
    private
    IValueSet thrownValues;

    /// <summary>
    /// Null when no origins are recorded; the Sources property reports an empty list as null too.
    /// </summary>
    private
    List<ExceptionValue> sources;

    private
    readonly IMethodSignature method;

    private
    readonly ICodePoint thrownBy;

    public
    ExceptionValue(
        IValueSet valueSet,
        ICodePoint thrownBy
        )
    {
        // The set is cloned before Interfaces is cleared, so the caller's set is not changed;
        // finite sets are kept as given.
        if ( !valueSet.FiniteTypes )
        {
            valueSet = valueSet.Clone();
            valueSet.Interfaces = null;
        }

        this.thrownValues = AsThrown( valueSet );
        this.thrownBy = thrownBy;
        this.method = null;
        this.sources = null;
    }

    public
    ExceptionValue(
        IValueSet valueSet,
        IMethodSignature method,
        ICodePoint thrownBy
        )
    {
        method.aiz();
        // Cloning first means clearing Interfaces below only touches this instance's copy.
        this.thrownValues = AsThrown( valueSet.Clone() );
        this.thrownBy = thrownBy;
        this.method = method;
        this.sources = null;

        if ( !this.thrownValues.FiniteTypes )
        {
            this.thrownValues.Interfaces = null;
        }
    }

    public
    ExceptionValue(
        ExceptionValue exception,
        IMethodSignature method,
        ICodePoint thrownBy
        )
    {
        method.aiz();
        this.thrownValues = exception.thrownValues;
        this.thrownBy = thrownBy;
        this.method = method;

        // An exception with neither a method nor a point adds no location, so it is not kept as a
        // source and sources stays null.
        if ( exception.GetMethod() != null || exception.ThrownBy != null )
        {
            this.sources = new List<ExceptionValue>();
            this.sources.Add( exception );
        }
    }

    public
    ExceptionValue(
        ExceptionValue exception,
        IValueSet thrownValues
        )
    {
        if ( !thrownValues.FiniteTypes )
        {
            thrownValues = thrownValues.Clone();
            thrownValues.Interfaces = null;
        }

        // The set is cloned even when it was already cloned above, so the stored set is never the
        // caller's object; the location and source list are shared with the given exception.
        this.thrownValues = AsThrown( thrownValues.Clone() );
        this.thrownBy = exception.thrownBy;
        this.method = exception.method;
        this.sources = exception.sources;
    }

    public
    ExceptionValue(
        IMethodSignature method,
        IEnumerable<ExceptionValue> exceptions
        )
    {
        this.thrownBy = null;
        
        method.aiz();

        this.method = method;

        using ( IEnumerator<ExceptionValue> enumerator = exceptions.GetEnumerator() )
        {
            // Only the first exception's values are taken; the rest become sources without being
            // merged. For exceptions A and B, the thrown values are A's set and the sources are
            // [A, B].
            enumerator.MoveNext();
            this.thrownValues = enumerator.Current.thrownValues;
        }

        // The sequence is enumerated a second time here, so it must be re-enumerable.
        this.sources = new List<ExceptionValue>( exceptions );
    }

    public
    ExceptionValue(
        IMethodSignature method,
        IValueSet valueSet,
        IEnumerable<ExceptionValue> exceptions
        )
    {
        if ( !valueSet.FiniteTypes )
        {
            valueSet = valueSet.Clone();
            valueSet.Interfaces = null;
        }

        this.thrownBy = null;
        method.aiz();

        this.method = method;
        this.thrownValues = AsThrown( valueSet );

        // With null exceptions, sources stays null, and both Sources and Exceptions then return
        // null.
        if ( exceptions != null )
        {
            this.sources = new List<ExceptionValue>( exceptions );
        }
    }

    private
    ExceptionValue(
        ExceptionValue exception,
        List<ExceptionValue> newSourceList
        )
    {
        // Everything but the source list is shared with the given exception.
        this.thrownValues = exception.thrownValues;
        this.thrownBy = exception.thrownBy;
        this.method = exception.method;
        this.sources = newSourceList;
    }

    /// <summary>
    /// A thrown value is an object whatever the variable it came from knew about it.
    /// </summary>
    private static IValueSet AsThrown( IValueSet valueSet )
    {
        // TopOf gives null when there is no object part, and then the set is returned unchanged.
        ObjectValueSet value = ObjectValueSet.TopOf( valueSet );
        return value == null ? valueSet : value.AsThrown();
    }

    public IValueSet ThrownValues
    {
        get
        {
            return this.thrownValues;
        }
    }

    public IMethodSignature GetMethod()
    {
        return this.method;
    }

    public IEnumerable<ExceptionValue> Sources {
        get {
            // An empty list is treated like null. Otherwise the list is wrapped read-only, a view
            // that still shows later SetSourceExceptions calls only if they mutate, though that
            // method replaces the list.
            if (this.sources != null && this.sources.Count > 0
                )
            {
                return new ReadOnlyCollection<ExceptionValue>(this.sources);
            }

            return null;
        }
    }

    public void SetSourceExceptions(IEnumerable<ExceptionValue> value)
    {
        // The sequence is copied, so later changes to the argument do not reach this instance.
        this.sources = new List<ExceptionValue>( value );
    }

    public ICodePoint ThrownBy
    {
        get
        {
            return this.thrownBy;
        }
    }

    /// <summary>
    /// Where the exception leaves its method: the method and the point (a throw, or the call it
    /// comes out of); null for an exception that stands for several (combined) or has no method yet.
    /// </summary>
    public ThrowLocation Source
    {
        get
        {
            // Combined exceptions from the method-plus-list constructors have no thrownBy, so they
            // get no location.
            if ( this.thrownBy == null || this.method == null )
            {
                return null;
            }

            return new ThrowLocation( this.method.MethodBase, this.thrownBy.SequenceNumber );
        }
    }

    /// <summary>
    /// The sources that come from an analysed method (a callee's exceptions, or the exceptions a
    /// combined one stands for); null when there are none.
    /// </summary>
    public IEnumerable<ExceptionValue> Exceptions
    {
        get
        {
            if ( this.sources == null )
            {
                return null;
            }

            List<ExceptionValue> analysed = new List<ExceptionValue>();
            foreach ( ExceptionValue source in this.sources )
            {
                // Sources without a method, such as those built by the first constructor, are
                // dropped here.
                if ( source.method != null )
                {
                    analysed.Add( source );
                }
            }

            return analysed.Count == 0 ? null : analysed;
        }
    }

    public
    void
    ApplySubstitution(
        IValueMapping conversionHandler
        )
    {
        this.thrownValues = conversionHandler.a(thrownValues);
        // The hash depends on thrownValues, so the cached value must be recomputed after the
        // replacement.
        this.hashComputed = false;
        
        if ( this.method != null )
        {
            this.method.a( conversionHandler );
        }
    }

    public
    bool
    Equals(
        ExceptionValue unhandledException
        )
    {
        if ( (object)unhandledException == (object)this )
        {
            return true;
        }

        if ( unhandledException == null )
        {
            return false;
        }

        if ( !this.thrownValues.ValuesEqualTo( unhandledException.thrownValues ) )
        {
            return false;
        }

        if ( !object.Equals( this.method, unhandledException.method ) )
        {
            return false;
        }

        // Points are matched by SequenceNumber alone, so two distinct point objects with equal
        // numbers compare equal; sources are never compared.
        if ( this.thrownBy != null )
        {
            if ( unhandledException.thrownBy == null )
            {
                return false;
            }

            if ( this.thrownBy.SequenceNumber != unhandledException.thrownBy.SequenceNumber )
            {
                return false;
            }
        }
        else if ( unhandledException.thrownBy != null )
        {
            return false;
        }

        return true;
    }

    public
    override bool
    Equals(
        object obj
        )
    {
        if ( object.ReferenceEquals( this, obj ) )
        {
            return true;
        }
        
        return Equals( obj as ExceptionValue );
    }

    public
    override int
    GetHashCode()
    {
        if ( this.hashComputed )
        {
            return this.hashCode;
        }

        int result = this.thrownValues.GetHashCode();
        // Each part is combined by multiplying by 29. For a values hash h, method hash m and
        // sequence s, the result is 29*(29*h+m)+s, where a missing method or point counts as 0.
        result = (29 * result) + ((this.method != null) ? this.method.GetHashCode() : 0);
        result = (29 * result) + ((this.thrownBy != null) ? this.thrownBy.SequenceNumber : 0);
        
        this.hashComputed = true;

        return this.hashCode = result;
    }

    /// <summary>
    /// Set once the hash is first computed; only ApplySubstitution clears it.
    /// </summary>
    private
    bool
    hashComputed;

    private
    int
    hashCode;
}

/// <summary>
/// A method and a point in it.
/// </summary>
internal sealed class ThrowLocation : IEquatable<ThrowLocation>
{
    /// <summary>
    /// Either field may be null or any number; equality handles a null declarer through
    /// object.Equals.
    /// </summary>
    private readonly IMethodReference declarer;
    private readonly int sequenceNumber;

    public ThrowLocation( IMethodReference declarer, int sequenceNumber )
    {
        this.declarer = declarer;
        this.sequenceNumber = sequenceNumber;
    }

    public IMethodReference Declarer
    {
        get { return this.declarer; }
    }

    public int SequenceNumber
    {
        get { return this.sequenceNumber; }
    }

    public bool Equals( ThrowLocation other )
    {
        // Two locations with null declarers and the same number are equal.
        return other != null && other.sequenceNumber == this.sequenceNumber && object.Equals( other.declarer, this.declarer );
    }

    public override bool Equals( object obj )
    {
        return Equals( obj as ThrowLocation );
    }

    public override int GetHashCode()
    {
        // The declarer's hash is XORed with the number, so a null declarer at point 5 hashes to 5.
        return ( this.declarer == null ? 0 : this.declarer.GetHashCode() ) ^ this.sequenceNumber;
    }
}
