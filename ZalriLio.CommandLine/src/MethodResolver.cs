/*
 * Turns a typed method reference such as Ns.Type::Method(int, string) into an IClassMethod from
 * the engine session. ResolveMethod splits the text into pieces separated by dots or a double
 * colon, plus an optional parameter type list. It then finds the declaring class by trying the
 * pieces as namespace and nested-type names, collects the methods whose name matches the last
 * piece, and scores them against the typed parameters. It returns null when no class, name or
 * signature fits, and throws when the text cannot be parsed or the best score is tied.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ZalriLio.ExceptionHunter.CommandLine.Strings;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// Only the static ResolveMethod is used; the private constructor prevents instances.
/// </summary>
internal sealed class MethodResolver
{
    private MethodResolver()
    {
    }

    /// <summary>
    /// While parsing, lastDot points at the separator before the current piece, so each piece is
    /// the substring from lastDot + 1 up to the next separator.
    /// </summary>
    static public IClassMethod ResolveMethod(IEngineSession session, string original)
    {
        //  Remove extra whitespace
        original = original.Trim();
        //  Now break in to pieces:
        //  1. Find the method's class (everything up to the last '.' or '::')
        //  2. Find the method within the class (from the last '.' to the first '(')
        //  3. If given types after the '(' break them up by commas.
        List<string> pieces = new List<string>();
        // Stays null when the text has no '(', so no parameter scoring happens; "()" yields an
        // empty list instead, which matches only methods with no parameters.
        List<string> parameters = null;
        //  The position of the last '.' or '::'
        int lastDot = -1;
        //  The position of the '(' at the end of a type list.
        int typeListStart = -1;
        //  Whether or not we've seen '::'
        bool doubleColonSeen = false;
        for (int positionInString = 0; positionInString < original.Length; positionInString++)
        {
            // A leading '@' at the start of the text or right after a '.' is skipped by moving
            // lastDot past it, so "@class.Run" gives the pieces class and Run; after '::' the '@'
            // stays in the piece.
            if (positionInString == (lastDot + 1))
            {
                if (original[positionInString] == '@')
                {
                    if ((lastDot == -1) || original[lastDot] == '.')
                    {
                        lastDot++;
                    }
                }
            }
            if (original[positionInString] == '.')
            {
                // Once '::' has been seen, dots no longer split, so A.B::I.Run gives the pieces A,
                // B and I.Run.
                if (!doubleColonSeen)
                {
                    // An empty piece is accepted only at the start of .ctor or .cctor, and the dot
                    // stays in the piece, so Foo..ctor splits into Foo and .ctor while Foo..Bar
                    // throws.
                    if (lastDot + 1 == positionInString)
                    {
                        //  .ctor and .cctor are allowed if they are at the start.
                        if (((original.Length < (lastDot + 6)) || (original.Substring(lastDot + 1,
                                                                                      5) != ".ctor")) &&
                            ((original.Length < (lastDot + 7)) || (original.Substring(lastDot + 1,
                                                                                      6) != ".cctor")))
                        {
                            throw new MalformedMethodNameException(
                                string.Format(CultureInfo.InvariantCulture, ExceptionStrings.BadMethodName, original));
                        }
                    }
                    else
                    {
                        pieces.Add(original.Substring(lastDot + 1,
                                                      positionInString - (lastDot + 1)));
                        lastDot = positionInString;
                    }
                }
            }
            else if (original[positionInString] == ':')
            {
                // A lone ':' stays part of the piece; only a doubled one separates, and the index
                // skips the second colon.
                if ((positionInString + 1 < original.Length) && (original[positionInString + 1] == ':'))
                {
                    pieces.Add(original.Substring(lastDot + 1,
                                                  positionInString - (lastDot + 1)));
                    positionInString++;
                    lastDot = positionInString;
                    doubleColonSeen = true;
                }
            }
            else if (original[positionInString] == '(')
            {
                pieces.Add(original.Substring(lastDot + 1,
                                              positionInString - (lastDot + 1)));
                typeListStart = positionInString;
                break;
            }
            else if (positionInString == original.Length - 1)
            {
                pieces.Add(original.Substring(lastDot + 1));
            }
        }
        // Empty input gives no pieces and a single piece has no class; each case is reported with
        // its own message.
        if (pieces.Count == 1)
        {
            throw new UnqualifiedMethodException(
                String.Format(CultureInfo.InvariantCulture, ExceptionStrings.NoClassInMethodName, original));
        }
        else if (pieces.Count <= 0)
        {
            throw new UnqualifiedMethodException(
                string.Format(CultureInfo.InvariantCulture,
                              ExceptionStrings.NoMethodName,
                              original));
        }
        // A method piece equal to the class piece names a constructor, so Ns.Foo.Foo resolves like
        // Ns.Foo..ctor.
        if (pieces[pieces.Count - 2] == pieces[pieces.Count - 1])
        {
            pieces[pieces.Count - 1] = ".ctor";
        }
        if (typeListStart >= 0)
        {
            parameters = new List<string>();
            // Each comma or the closing ')' ends a trimmed entry; an empty entry, like the second
            // one in (int, ), is kept and later matches any type.
            int delimiter = typeListStart;
            for (int positionInString = typeListStart + 1;
                 positionInString < original.Length;
                 positionInString++)
            {
                if (original[positionInString] == ',')
                {
                    parameters.Add(
                        original.Substring(delimiter + 1,
                                           positionInString - (delimiter + 1)).Trim());
                    delimiter = positionInString;
                }
                else if (original[positionInString] == ')')
                {
                    if (positionInString != typeListStart + 1)
                    {
                        parameters.Add(
                            original.Substring(delimiter + 1,
                                               positionInString - (delimiter + 1)).Trim());
                    }
                    // Text after the first ')' throws, and an unclosed list such as Foo.Bar(int
                    // fails the last-character check below.
                    if (positionInString + 1 == original.Length)
                    {
                        break;
                    }
                    else
                    {
                        throw new UnexpectedTextAfterSignatureException(
                            String.Format(CultureInfo.InvariantCulture, ExceptionStrings.DataAfterEndOfParameterList, original));
                    }
                }
            }
            if (original[original.Length - 1] != ')')
            {
                throw new MissingClosingParenthesisException(
                    String.Format(CultureInfo.InvariantCulture, ExceptionStrings.NotEndOfParameterList, original));
            }
        }
        // The class lookup moves nested-type '/' separators leftwards. For pieces Ns, Outer,
        // Inner, M the names tried are Ns.Outer.Inner, Ns.Outer/Inner and Ns/Outer/Inner, and it
        // stops at the first one the session finds; a TypeNotFoundException moves on to the next
        // form.
        int attemptedFrom = pieces.Count - 1;
        IClass matchedClass = null;
        string fullyQualifiedName = null;
        for (; (matchedClass == null) && (attemptedFrom >= 0); attemptedFrom--)
        {
            StringBuilder builder = new StringBuilder();
            for (int index = 0; index < pieces.Count - 1; index++)
            {
                if (index > attemptedFrom)
                {
                    builder.Append('/');
                }
                else if (index > 0)
                {
                    builder.Append('.');
                }
                builder.Append(pieces[index]);
            }
            // The last name tried is kept for the ambiguity message.
            fullyQualifiedName = builder.ToString();
            try
            {
                matchedClass = session.GetClassWithFullName(fullyQualifiedName);
            }
            catch (TypeNotFoundException)
            {
                matchedClass = null;
            }
        }
        if (matchedClass == null)
        {
            return null;
        }
        List<IClassMethod> methodsMatchingName = new List<IClassMethod>();
        string methodNameString = pieces[pieces.Count - 1];
        // A method piece that contains a dot also matches method names that merely end with it.
        bool fullyQualified = methodNameString.Contains(".");
        foreach (IClassMethod method in matchedClass.Methods)
        {
            if (method.Name == methodNameString)
            {
                methodsMatchingName.Add(method);
            }
            else if (fullyQualified)
            {
                if (method.Name.EndsWith(methodNameString))
                {
                    methodsMatchingName.Add(method);
                }
            }
        }
        if (methodsMatchingName.Count == 0)
        {
            return null;
        }
        // Without a parameter list every name match scores 1.0, so overloads tie and are reported
        // as ambiguous.
        double[] methodScores = new double[methodsMatchingName.Count];
        for (int index = 0; index < methodScores.Length; index++)
        {
            methodScores[index] = 1.0;
        }
        if (parameters != null)
        {
            for (int index = 0; index < methodsMatchingName.Count; index++)
            {
                IClassMethod method = methodsMatchingName[index];
                List<IClass> methodParameters = new List<IClass>(method.Parameters);
                double score = 0.0;
                // A differing parameter count leaves the score at 0; a matching one earns 1 plus a
                // fraction for each typed parameter.
                if (methodParameters.Count == parameters.Count)
                {
                    score++;
                    for (int methodIndex = 0; methodIndex < methodParameters.Count; methodIndex++)
                    {
                        IClass methodParam = methodParameters[methodIndex];
                        string typeString = parameters[methodIndex];
                        string paramName = methodParam.FullName;
                        if (typeString.Length != 0)
                        {
                            // The typed text may match anywhere in the parameter's full name,
                            // case-sensitively first and then case-insensitively; no match drops
                            // the method to 0.
                            int value = paramName.LastIndexOf(typeString);
                            int inverseValue = value;
                            if (value < 0)
                            {
                                inverseValue = paramName.ToLowerInvariant().LastIndexOf(typeString.ToLowerInvariant());
                            }
                            if ((value < 0) && (inverseValue < 0))
                            {
                                score = 0;
                                break;
                            }
                            // The fraction is 1 / (name length - match index + typed length + 1),
                            // halved for a case-insensitive match: Int32 against System.Int32
                            // matches at 7, giving 1 / (12 - 7 + 5 + 1) = 1/11, about 0.091; int32
                            // gives about 0.045.
                            double positionality = paramName.Length;
                            if (value >= 0)
                            {
                                positionality = paramName.Length - value + typeString.Length;
                            }
                            else if (inverseValue >= 0)
                            {
                                positionality = paramName.Length - inverseValue + typeString.Length;
                            }
                            positionality++;
                            positionality = 1.0 / positionality;
                            if (value < 0)
                            {
                                positionality /= 2.0;
                            }
                            score += positionality;
                        }
                    }
                }
                methodScores[index] = score;
            }
        }
        // Because max starts at 0, a method scoring 0 never wins, and if every score is 0 the
        // method returns null.
        double max = 0;
        List<IClassMethod> finalMethods = new List<IClassMethod>();
        for (int index = 0; index < methodsMatchingName.Count; index++)
        {
            if (methodScores[index] == max)
            {
                finalMethods.Add(methodsMatchingName[index]);
            }
            else if (methodScores[index] > max)
            {
                finalMethods.Clear();
                finalMethods.Add(methodsMatchingName[index]);
                max = methodScores[index];
            }
        }
        if (max <= 0)
        {
            return null;
        }
        if (finalMethods.Count <= 0)
        {
            return null;
        }
        else if (finalMethods.Count > 1)
        {
            // A tie at the best score raises AmbiguousMethodException carrying each candidate's
            // ToString text.
            List<string> strings = new List<string>();
            foreach (IClassMethod classMethod in finalMethods)
            {
                strings.Add(classMethod.ToString());
            }
            throw new AmbiguousMethodException(
                string.Format(CultureInfo.InvariantCulture,
                              ExceptionStrings.MethodStringIsAmbiguous,
                              original,
                              methodNameString,
                              fullyQualifiedName,
                              original.Substring(lastDot + 1)),
                strings);
        }
        return finalMethods[0];
    }
}
