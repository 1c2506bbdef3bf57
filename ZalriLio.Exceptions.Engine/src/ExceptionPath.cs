/*
 * Ties one ExceptionValue to the exception class it is reported under, and gives the throwing
 * method and instruction offset. DerivePaths and NextCall walk the value's Exceptions list and
 * keep only callers whose thrown values match that class. A caller with no Source is expanded
 * recursively until entries with a Source are reached. ThrownExceptions creates the first paths,
 * and these members yield the further ones. Equality and hashing use only the source value and the
 * class, while typeProvider is passed on to each new path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// A path through the call graph from the entry point of an exception case to an IL instruction that
/// might throw this exception.
/// </summary>
internal sealed class ExceptionPath : IExceptionPath
{
    private readonly ExceptionValue source;
    private readonly IClass exceptionClass;
    private readonly ITypeProvider typeProvider;

    public ExceptionPath(ExceptionValue source, ITypeProvider typeProvider)
    {
        if (source == null)
            throw new ArgumentNullException("source");

        this.source = source;
        // The as cast leaves exceptionClass null when the base type of the thrown values is not an
        // IClass.
        this.exceptionClass = source.ThrownValues.BaseType as IClass;
        this.typeProvider = typeProvider;
    }

    public ExceptionPath(ExceptionValue source, IClass exceptionClass, ITypeProvider typeProvider)
    {
        if (source == null)
            throw new ArgumentNullException("source");

        this.source = source;
        this.exceptionClass = exceptionClass;
        this.typeProvider = typeProvider;
    }

    public IClass ExceptionClass
    {
        get { return exceptionClass; }
    }

    public bool ExactClass
    {
        // ExactClass follows FiniteTypes, and ToString uses it to choose between naming the class
        // alone and writing "a subclass of" it.
        get { return source.ThrownValues.FiniteTypes; }
    }

    public IClassMethod Method
    {
        get
        {
            if (source.Source == null)
                return null;

            IClassMethod result = source.Source.Declarer as IClassMethod;

            // When the declarer is not an IClassMethod itself, the DerivesFrom chain is followed
            // until an IClassMethod turns up or the chain ends, in which case null is returned.
            if (result == null)
            {
                IDerivedFrom<IMethodReference> derived = source.Source.Declarer as IDerivedFrom<IMethodReference>;
                while (result == null && derived != null)
                {
                    result = derived.DerivesFrom as IClassMethod;
                    derived = derived.DerivesFrom as IDerivedFrom<IMethodReference>;
                }
            }

            return result;
        }
    }

    public int Offset
    {
        get
        {
            // When there is no Source, -1 is returned, and ToString then leaves out the offset.
            if (source.Source != null)
                return source.Source.SequenceNumber;

            return -1;
        }
    }

    /// <summary>
    /// With a finite type set, this is true if any possible type equals expected; otherwise only
    /// the base type is compared, by Equals. For example, a non-finite set with base A and expected
    /// B gives false, even where B derives from A.
    /// </summary>
    private static bool Matches(IValueSet z, IClass expected)
    {
        if (z.FiniteTypes)
        {
            foreach (IType possible in z.GetPossibleTypes(null))
                if (possible.Equals(expected))
                    return true;
            return false;
        }

        return z.BaseType.Equals(expected);
    }

    /// <summary>
    /// The parameter hides the field of the same name, so the recursion walks the given value while
    /// keeping this path's exceptionClass. The method always yields at least one path, because it
    /// falls back to a path for the value itself.
    /// </summary>
    internal IEnumerable<ExceptionPath> DerivePaths(ExceptionValue source)
    {
        if (source.Exceptions == null)
        {
            yield return new ExceptionPath(source, exceptionClass, typeProvider);
            yield break;
        }

        bool onePath = false;
        foreach (ExceptionValue caller in source.Exceptions)
        {
            // A caller is skipped when both Sources are set and differ, or when its thrown values
            // do not match the class. When either Source is null, the Source check does not apply.
            if ((caller.Source != null && source.Source != null && !caller.Source.Equals(source.Source))
                || !Matches(caller.ThrownValues, exceptionClass))
                continue;

            // A caller without a Source gives no location of its own, so its own callers are
            // searched instead.
            if (caller.Source == null)
            {
                foreach (ExceptionPath path in DerivePaths(caller))
                {
                    onePath = true;
                    yield return path;
                }
            }
            else
            {
                onePath = true;
                yield return new ExceptionPath(caller, exceptionClass, typeProvider);
            }
        }

        if (!onePath)
            yield return new ExceptionPath(source, exceptionClass, typeProvider);
    }

    /// <summary>
    /// Unlike DerivePaths, this has no Source filter and no fallback, so it yields nothing when
    /// Exceptions is null or when no caller matches.
    /// </summary>
    public IEnumerable<IExceptionPath> NextCall
    {
        get
        {
            if (source.Exceptions == null)
                yield break;

            foreach (ExceptionValue caller in source.Exceptions)
            {
                if (!Matches(caller.ThrownValues, exceptionClass))
                    continue;

                if (caller.Source == null)
                {
                    foreach (ExceptionPath path in DerivePaths(caller))
                        yield return path;
                }
                else
                {
                    yield return new ExceptionPath(caller, exceptionClass, typeProvider);
                }
            }
        }
    }

    private bool Equals(ExceptionPath that)
    {
        if (that == null)
            return false;

        // The two-argument Equals calls the static object.Equals, which also handles null fields.
        return Equals(source, that.source) && Equals(exceptionClass, that.exceptionClass);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj))
            return true;
        return Equals(obj as ExceptionPath);
    }

    public override int GetHashCode()
    {
        // A null class adds 0, and the hash mixes only the fields that Equals compares, so equal
        // paths hash alike.
        return source.GetHashCode() + 29 * (exceptionClass != null ? exceptionClass.GetHashCode() : 0);
    }

    public override string ToString()
    {
        StringBuilder result = new StringBuilder();
        if (ExactClass)
            result.Append(exceptionClass.FullName);
        else
        {
            result.Append("a subclass of ");
            result.Append(exceptionClass.FullName);
        }

        if (Method != null)
        {
            result.Append(" from ");
            result.Append(Method);

            if (Offset >= 0)
                result.Append(String.Format(CultureInfo.InvariantCulture, "+0x{0:x}", Offset));
        }

        return result.ToString();
    }
}
