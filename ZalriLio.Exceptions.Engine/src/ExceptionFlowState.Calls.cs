using System.Collections.Generic;
using ZalriLio.Exceptions.Analysis;
using ZalriLio.Exceptions.Engine;

internal sealed partial class ExceptionFlowState
{
    /// <summary>
    /// Models a call: works out the implementations it can reach (for a virtual call, those of
    /// the object's possible types), looks up what each throws and returns for the values it is
    /// called with (the analysis queues those not known yet), throws their exceptions from this
    /// point, and stores the result and the values returned through by-reference arguments. The
    /// fields may have been changed by the call.
    /// </summary>
    public void CallMethod(IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters, IDataFlowState dataState, IVariable returnVariable, bool isVirtual)
    {
        IMethodProvider provider = stateDelegate.MethodProvider;
        ITypeSystem typeSystem = stateDelegate.TypeProvider;
        IOptions options = Options;
        List<IValueSet> arguments = parameters == null ? new List<IValueSet>() : new List<IValueSet>(parameters);

        ICollection<IMethodReference> targets;
        if (isVirtual && options != null && options.DoNotFollowGenericInterfaces && IsGenericInterface(method.MemberOf))
        {
            // Calls through generic interfaces are not followed.
            targets = new IMethodReference[0];
        }
        else if (isVirtual && instance != null)
        {
            targets = provider.GetConcreteImplementationsForInvokation(method, instance, options == null ? -1 : options.MaxOverrides);
        }
        else
        {
            targets = new IMethodReference[] { method };
        }

        List<IMethodSignature> signatures = new List<IMethodSignature>();
        IValueSet returned = null;
        bool returnKnown = targets.Count > 0;
        List<IValueSet> byReference = null;

        foreach (IMethodReference target in targets)
        {
            IMethodImplementation implementation = target as IMethodImplementation;
            if (implementation == null || !implementation.HasImplementation)
            {
                WarnNoImplementation(target);
                returnKnown = false;
                continue;
            }

            IMethodSignature signature = IMethodSignature.Create(target, InstanceFor(target, instance, options, typeSystem), ArgumentsFor(target, arguments, options, typeSystem), typeSystem);
            signatures.Add(signature);

            IReturnInformation information = provider.GetReturnInformationForMethod(signature);
            if (information.Exceptions != null)
            {
                List<ExceptionValue> thrown = new List<ExceptionValue>();
                foreach (ExceptionValue exception in information.Exceptions)
                {
                    thrown.Add(new ExceptionValue(exception, stateDelegate.MethodSignature, stateDelegate.CurrentCodePoint));
                }

                if (thrown.Count > 0)
                {
                    if (UnderFilteredCatch())
                    {
                        AddWarning(EngineWarning.FilterAfterFunctionCall);
                    }

                    ThrowExceptions(thrown, false);
                }
            }

            if (information.ReturnValues == null)
            {
                returnKnown = false;
            }
            else if (returned == null)
            {
                returned = information.ReturnValues.Clone();
            }
            else
            {
                returned.CombineWith(information.ReturnValues, typeSystem);
            }

            if (information.ValuesReturnByReference != null)
            {
                if (byReference == null)
                {
                    byReference = new List<IValueSet>();
                    foreach (IValueSet value in information.ValuesReturnByReference)
                    {
                        byReference.Add(value.Clone());
                    }
                }
                else
                {
                    for (int i = 0; i < byReference.Count && i < information.ValuesReturnByReference.Count; i++)
                    {
                        byReference[i].CombineWith(information.ValuesReturnByReference[i], typeSystem);
                    }
                }
            }
        }

        if (targets.Count == 0 && !(options != null && options.DoNotFollowGenericInterfaces && IsGenericInterface(method.MemberOf)))
        {
            WarnNoImplementation(method);
        }

        stateDelegate.WillCallMethods(this, signatures);

        if (dataState == null)
        {
            return;
        }

        dataState.ResetVolatileVariables();

        if (byReference != null && method.Parameters != null)
        {
            int argument = 0;
            int byReferenceIndex = 0;
            foreach (IVariable parameter in method.Parameters)
            {
                if (parameter.BaseType is ReferenceTypeModel)
                {
                    if (argument < arguments.Count && byReferenceIndex < byReference.Count && arguments[argument] != null && arguments[argument].References != null)
                    {
                        foreach (IVariable target in arguments[argument].References)
                        {
                            dataState.Store(target, byReference[byReferenceIndex].Clone());
                        }
                    }

                    byReferenceIndex++;
                }

                argument++;
            }
        }

        if (returnVariable != null)
        {
            if (!returnKnown || returned == null)
            {
                returned = ObjectValueSet.UnknownValue(method.ReturnType);
            }

            dataState.Store(returnVariable, returned);
        }
    }

    /// <summary>
    /// The this pointer the target is analysed with: the object's values that the target's type
    /// can hold (never null once the call is made), or with CheckSpecificInstances off (or in
    /// fast mode), any object of that type.
    /// </summary>
    private static IValueSet InstanceFor(IMethodReference target, IValueSet instance, IOptions options, ITypeSystem typeSystem)
    {
        if (CallHelper.IsStatic(target) || target.MemberOf == null)
        {
            return null;
        }

        if (instance == null || (options != null && (!options.CheckSpecificInstances || options.UseFastMode)))
        {
            return new TypeVariable(target.MemberOf).CreateValue();
        }

        ObjectValueSet value = ObjectValueSet.TopOf(instance.PossibleValuesOfType(target.MemberOf, typeSystem, false));
        if (value == null || value.IsEmpty)
        {
            return new TypeVariable(target.MemberOf).CreateValue();
        }

        value.Nullability = NullabilityState.NotNull;
        value.References = null;
        return value;
    }

    /// <summary>
    /// The argument values the target is analysed with: those passed, or with
    /// CheckSpecificParameters off (or in fast mode), any value of each parameter's type.
    /// </summary>
    private static IList<IValueSet> ArgumentsFor(IMethodReference target, List<IValueSet> arguments, IOptions options, ITypeSystem typeSystem)
    {
        List<IValueSet> values = new List<IValueSet>();
        int index = 0;
        if (target.Parameters == null)
        {
            return values;
        }

        foreach (IVariable parameter in target.Parameters)
        {
            IValueSet value = null;
            if ((options == null || (options.CheckSpecificParameters && !options.UseFastMode)) && index < arguments.Count)
            {
                value = arguments[index];
            }

            if (value == null)
            {
                value = parameter.LoadDefaultValue(typeSystem) ?? ObjectValueSet.UnknownValue(parameter.BaseType);
            }

            values.Add(value);
            index++;
        }

        return values;
    }

    /// <summary>
    /// Analyses again the points where the block has been left, so that what is to happen after
    /// it (recorded since) happens.
    /// </summary>
    internal void RecheckLeavingPoints(ICodeBlock block)
    {
        foreach (int leavingPoint in block.LeavingSequencePoints)
        {
            stateDelegate.RecheckSequenceNumber(leavingPoint);
        }
    }

    /// <summary>
    /// Whether an exception from the current point can reach a catch block with a filter, which
    /// the analysis cannot evaluate.
    /// </summary>
    private bool UnderFilteredCatch()
    {
        int sequenceNumber = stateDelegate.CurrentSequenceNumber;
        foreach (ICodeBlock block in activeCodeBlocks)
        {
            if (block.EntrySequenceNumber > sequenceNumber || block.FinalSequenceNumber <= sequenceNumber || block.CatchBlocks == null)
            {
                continue;
            }

            foreach (IExceptionBlock catchBlock in block.CatchBlocks)
            {
                if (catchBlock.FilterBlock != null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private static bool IsGenericInterface(IType type)
    {
        IClass declaringClass = type as IClass;
        return declaringClass != null && declaringClass.IsInterface && (declaringClass.IsGeneric || type is IGenericInstance2<IType>);
    }

    private void WarnNoImplementation(IMethodReference method)
    {
        IType declaringType = method.MemberOf;
        IClass declaringClass = declaringType as IClass;
        IClassMethod classMethod = method as IClassMethod;
        AddWarning(
            classMethod != null && classMethod.IsGeneric ? EngineWarning.NoMethodImplementationLoadedGeneric : EngineWarning.NoMethodImplementationLoaded,
            declaringType == null ? null : declaringType.Name,
            method.Name,
            declaringClass == null ? null : declaringClass.FullName,
            declaringClass == null ? null : declaringClass.AssemblyName);
    }

    /// <summary>
    /// Works out which of the values each catch block takes, in order: a catch block takes the
    /// values of its type (a base type takes its subclasses too), which then go no further; a
    /// filtered catch block may take any value, and lets the others pass on. The values that
    /// remain are left in unhandledValues; filtersFinalBlock tells whether any may remain.
    /// </summary>
    private static List<BlockValuePair> HandledExceptionsForCatchBlocks(
        IValueSet unhandledValues,
        IEnumerable<IExceptionBlock> catchBlocks,
        ITypeProvider typeProvider,
        out bool filtersFinalBlock)
    {
        List<BlockValuePair> blocks = null;
        filtersFinalBlock = true;
        if (catchBlocks == null)
        {
            return null;
        }

        foreach (IExceptionBlock catchBlock in catchBlocks)
        {
            if (IsEmpty(unhandledValues))
            {
                break;
            }

            IValueSet caught;
            if (catchBlock.FilterBlock != null)
            {
                caught = unhandledValues.Clone();
            }
            else if (catchBlock.ExceptionType == null)
            {
                caught = unhandledValues.Clone();
                unhandledValues.ExcludeType(Defaults.GetObjectType(), typeProvider);
            }
            else
            {
                caught = unhandledValues.PossibleValuesOfType(catchBlock.ExceptionType, typeProvider, false);
                unhandledValues.ExcludeType(catchBlock.ExceptionType, typeProvider);
            }

            if (IsEmpty(caught))
            {
                continue;
            }

            if (blocks == null)
            {
                blocks = new List<BlockValuePair>();
            }

            blocks.Add(new BlockValuePair(catchBlock, caught));
        }

        filtersFinalBlock = !IsEmpty(unhandledValues);
        return blocks;
    }

    private static bool IsEmpty(IValueSet values)
    {
        ObjectValueSet top = ObjectValueSet.TopOf(values);
        return top != null && top.IsEmpty;
    }
}
