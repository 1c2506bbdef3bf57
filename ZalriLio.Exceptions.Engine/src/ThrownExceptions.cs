/*
 * Keeps a copy of a method's unhandled exception values and turns them into ExceptionPath objects
 * on each enumeration. A finite type set gives one path per possible type that is an IClass, and
 * any other type is skipped. Otherwise one path is built for the base type. Values without a
 * Source are expanded through DerivePaths, and ToString lists the resulting paths one per line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// A list of the exceptions that a method can throw, and how they are thrown.
/// </summary>
internal sealed class ThrownExceptions : IThrownExceptions
{
    private List<ExceptionValue> unhandledExceptions;
    private readonly IClassMethod method;
    private readonly ITypeProvider typeProvider;

    public ThrownExceptions(IEnumerable<ExceptionValue> unhandledExceptions, IClassMethod method, ITypeProvider typeProvider)
    {
        // The sequence is copied into a list, so later changes to it are not seen, and a null
        // argument throws in the List constructor.
        this.unhandledExceptions = new List<ExceptionValue>(unhandledExceptions);
        this.method = method;
        this.typeProvider = typeProvider;
    }

    public IClassMethod Method
    {
        get { return method; }
    }

    public IEnumerable<IExceptionPath> Exceptions
    {
        get
        {
            foreach (ExceptionValue v in unhandledExceptions)
            {
                if (v.ThrownValues.FiniteTypes)
                {
                    foreach (IType type in v.ThrownValues.GetPossibleTypes(typeProvider))
                    {
                        IClass exceptionClass = type as IClass;
                        if (exceptionClass == null)
                            continue;

                        ExceptionPath path = new ExceptionPath(v, exceptionClass, typeProvider);
                        // A value without a Source has no location, so DerivePaths resolves it to
                        // its callers' paths or, failing that, to the value itself.
                        if (v.Source == null)
                        {
                            foreach (ExceptionPath derivedPath in path.DerivePaths(v))
                                yield return derivedPath;
                        }
                        else
                        {
                            yield return path;
                        }
                    }
                }
                else
                {
                    // A non-finite set is reported once, under its base type, and ToString then
                    // reads "a subclass of" it.
                    IClass exceptionClass = v.ThrownValues.BaseType as IClass;
                    if (exceptionClass == null) continue;
                    ExceptionPath path = new ExceptionPath(v, exceptionClass, typeProvider);
                    if (v.Source == null)
                    {
                        foreach (ExceptionPath derivedPath in path.DerivePaths(v))
                            yield return derivedPath;
                    }
                    else
                    {
                        yield return path;
                    }
                }
            }
        }
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();

        // Exceptions is an iterator, so this check starts one enumeration only to detect
        // emptiness, and the loop below builds every path again.
        if (Exceptions == null || !Exceptions.GetEnumerator().MoveNext())
            return "(no exceptions)";

        builder.Append(String.Format(CultureInfo.InvariantCulture, "Exceptions thrown from {0}:", method.Name));
        foreach (IExceptionPath exception in Exceptions)
        {
            builder.Append("\n  ");
            builder.Append(exception.ToString());
        }

        return builder.ToString();
    }
}
