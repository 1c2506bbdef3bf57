/*
 * Turns a Mono.Cecil method body into a sequence of code points. Translate maps one IL instruction
 * to a node that carries its start offset, its successor offsets, and the types or variables it
 * touches; nodes for field, array, call and cast instructions are also given the resolved
 * NullReferenceException or InvalidCastException type. The constructor first turns the body's
 * exception handlers into TryBlock chains keyed by try-start offset. Translate then wraps the
 * instruction found at such an offset in that chain. Generic type bindings set through
 * TypeBindings are applied both to the stored argument and local lists and, during translation, to
 * referenced types, fields and methods. Enumeration is handed to InstructionEnumerator together
 * with this reader, and Clone rebuilds a reader from the same inputs and bindings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZalriLio.Exceptions.Strings;
using Mono.Cecil;
using Mono.Cecil.Cil;

/// <summary>
/// Holds per-method state shared by every Translate call: the variables for arguments, locals and
/// the receiver, the optional bindings, and the try structure built once in the constructor.
/// </summary>
internal sealed class MethodBodyReader : ICodeSequence, IEnumerable<ICodePoint>, ICopyable<ICodeSequence>
{
    /// <summary>
    /// Kept only to be passed on, to the jmp node and to Clone.
    /// </summary>
    private readonly IMethodReference method;
    private readonly MethodBody methodBody;
    private IType declaringType;
    private readonly IType returnType;
    private List<IVariable> arguments;
    private List<IVariable> localVariables;
    /// <summary>
    /// Null means no generic substitution. When it is set, each Fix helper swaps a bindable type
    /// for its bound counterpart.
    /// </summary>
    private Dictionary<IType, IType> bindings;
    private readonly ITypeResolver typeResolver;
    /// <summary>
    /// Maps a try-start offset to the outermost TryBlock for that region. Inner blocks for the same
    /// region hang off its Body chain.
    /// </summary>
    private readonly Dictionary<int, TryBlock> controlBlocks;
    /// <summary>
    /// Stands for argument slot 0 of an instance method. It is recreated whenever the declaring
    /// type changes.
    /// </summary>
    private TypeVariable thisContext;
    /// <summary>
    /// Resolved once in the constructor so that every node which can fault on a null receiver
    /// shares the same type object.
    /// </summary>
    private readonly IType nullReferenceExceptionType;
    private readonly IType invalidCastExceptionType;
    private readonly IType runtimeTypeHandleType;
    private readonly IType runtimeMethodHandleType;
    private readonly IType runtimeFieldHandleType;
    private readonly IType valueTypeType;
    private readonly IType enumType;
    private readonly IType arrayType;
    private readonly IType runtimeArgumentHandleType;
    /// <summary>
    /// Null if the resolver's generic IList type is not an IGenericType&lt;IType&gt;. It is handed
    /// unchanged to each ArrayElementType built for newarr.
    /// </summary>
    private readonly IGenericType<IType> iListTypeDeclaration;

    /// <summary>
    /// Takes its own copies of the argument and local sequences, so later rebinding replaces these
    /// lists without touching the caller's.
    /// </summary>
    public MethodBodyReader(IMethodReference method, MethodBody methodBody, IEnumerable<IVariable> arguments,
                            IEnumerable<IVariable> locals, IType returnType, ITypeResolver typeResolver)
    {
        this.method = method;
        this.methodBody = methodBody;
        this.arguments = new List<IVariable>(arguments);
        localVariables = new List<IVariable>(locals);
        this.typeResolver = typeResolver;
        this.returnType = returnType;
        // The well-known core types are looked up in the resolver's core assembly here, so
        // Translate never has to resolve them by name.
        runtimeTypeHandleType = this.typeResolver.TypeWithName("System.RuntimeTypeHandle", this.typeResolver.CoreAssembly);
        runtimeMethodHandleType = this.typeResolver.TypeWithName("System.RuntimeMethodHandle", this.typeResolver.CoreAssembly);
        runtimeFieldHandleType = this.typeResolver.TypeWithName("System.RuntimeFieldHandle", this.typeResolver.CoreAssembly);
        nullReferenceExceptionType = this.typeResolver.TypeWithName("System.NullReferenceException", this.typeResolver.CoreAssembly);
        invalidCastExceptionType = this.typeResolver.TypeWithName("System.InvalidCastException", this.typeResolver.CoreAssembly);
        valueTypeType = this.typeResolver.TypeWithName("System.ValueType", this.typeResolver.CoreAssembly);
        enumType = this.typeResolver.TypeWithName("System.Enum", this.typeResolver.CoreAssembly);
        arrayType = this.typeResolver.TypeWithName("System.Array", this.typeResolver.CoreAssembly);
        runtimeArgumentHandleType = this.typeResolver.TypeWithName("System.RuntimeArgumentHandle", this.typeResolver.CoreAssembly);
        iListTypeDeclaration = this.typeResolver.GenericIListType as IGenericType<IType>;

        // The declaring type comes from the Cecil method, not from the method parameter.
        // TypeForMethod can replace it later.
        declaringType = CecilClass.ResolveType(methodBody.Method.DeclaringType, this.typeResolver);
        thisContext = new TypeVariable(declaringType);
        controlBlocks = new Dictionary<int, TryBlock>();

        // Handlers are processed in Cecil's order. When several share a try start, each later
        // handler's TryBlock wraps the block already stored for that offset.
        foreach (ExceptionHandler handler in methodBody.ExceptionHandlers)
        {
            TryBlock containingBlock;

            // No earlier handler for this try start means the new block has nothing to wrap.
            if (!controlBlocks.TryGetValue(handler.TryStart.Offset, out containingBlock))
            {
                containingBlock = null;
            }

            // The four cases differ only in what they attach. Catch adds a typed catch, Filter
            // adds a filtered catch, and Fault or Finally attach a HandlerBlock.
            switch (handler.HandlerType)
            {
                case ExceptionHandlerType.Catch:
                    {
                        TryBlock newBlock = new TryBlock(handler.TryStart.Offset, EndOffset(handler.TryEnd));

                        if (containingBlock != null)
                        {
                            // Nesting: for two catch clauses on the same try, the second clause's
                            // block gets the first clause's block as its body. The dictionary then
                            // points at the second, outer one.
                            newBlock.SetBody(containingBlock);
                        }

                        containingBlock = newBlock;
                        // Overwrites the entry, so the map always holds the outermost block for
                        // the offset.
                        controlBlocks[handler.TryStart.Offset] = containingBlock;

                        // The catch type goes through CecilClass.ResolveType without the generic
                        // bindings, which are not yet set during construction.
                        containingBlock.AddCatchBlock(handler.HandlerStart.Offset, EndOffset(handler.HandlerEnd),
                                                      CecilClass.ResolveType(handler.CatchType, this.typeResolver));
                        break;
                    }
                case ExceptionHandlerType.Filter:
                    {
                        TryBlock newBlock = new TryBlock(handler.TryStart.Offset, EndOffset(handler.TryEnd));

                        if (containingBlock != null)
                        {
                            newBlock.SetBody(containingBlock);
                        }

                        containingBlock = newBlock;
                        controlBlocks[handler.TryStart.Offset] = containingBlock;

                        // The filter region is passed as running from FilterStart up to
                        // HandlerStart, because in IL the filter code ends where its handler
                        // begins.
                        containingBlock.AddFilteredCatchBlock(handler.HandlerStart.Offset, EndOffset(handler.HandlerEnd),
                                                              handler.FilterStart.Offset, handler.HandlerStart.Offset);
                        break;
                    }
                case ExceptionHandlerType.Fault:
                    {
                        TryBlock newBlock = new TryBlock(handler.TryStart.Offset, EndOffset(handler.TryEnd));

                        if (containingBlock != null)
                        {
                            newBlock.SetBody(containingBlock);
                        }

                        containingBlock = newBlock;
                        controlBlocks[handler.TryStart.Offset] = containingBlock;

                        // The handler block records its owning TryBlock so each side can reach the
                        // other.
                        HandlerBlock faultBlock = new HandlerBlock(handler.HandlerStart.Offset, EndOffset(handler.HandlerEnd));

                        faultBlock.Owner = containingBlock;

                        containingBlock.FaultBlock = faultBlock;
                        break;
                    }
                case ExceptionHandlerType.Finally:
                    {
                        TryBlock newBlock = new TryBlock(handler.TryStart.Offset, EndOffset(handler.TryEnd));

                        if (containingBlock != null)
                        {
                            newBlock.SetBody(containingBlock);
                        }

                        containingBlock = newBlock;
                        controlBlocks[handler.TryStart.Offset] = containingBlock;

                        HandlerBlock finallyBlock = new HandlerBlock(handler.HandlerStart.Offset, EndOffset(handler.HandlerEnd));

                        finallyBlock.Owner = containingBlock;

                        containingBlock.FinallyBlock = finallyBlock;
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Cecil leaves the end of a region null when it runs to the end of the body.
    /// </summary>
    private int EndOffset(Instruction end)
    {
        // Cecil's end instruction is exclusive, so its own offset is the first offset past the
        // region.
        if (end != null)
        {
            return end.Offset;
        }

        // Example: if the last instruction sits at offset 40 and is 5 bytes long, the region ends
        // at 45, one past the body. An empty instruction list would fail here.
        Instruction last = methodBody.Instructions[methodBody.Instructions.Count - 1];
        return last.Offset + last.GetSize();
    }

    /// <summary>
    /// Resolves the Cecil type and, when bindings exist and the type is bindable, returns the bound
    /// type. If binding yields null, it falls back to the unbound type.
    /// </summary>
    private IType FixTypeReferenceUsingBindings(TypeReference typeReference)
    {
        IType type = CecilClass.ResolveType(typeReference, typeResolver);

        if (bindings == null)
        {
            return type;
        }

        // Only types that implement IBindableType can be substituted. Anything else is returned as
        // resolved.
        IBindableType genericParam = type as IBindableType;

        if (genericParam != null)
        {
            IType boundType = genericParam.TypeByBindingParameters(bindings);

            if (boundType != null)
            {
                return boundType;
            }
        }

        return type;
    }

    /// <summary>
    /// Same rule as FixTypeReferenceUsingBindings, applied to a variable's BaseType. A successful
    /// bind yields a new variable from NewVariableByBindingType instead of changing the original.
    /// </summary>
    private IVariable FixVariableUsingBindings(IVariable arg)
    {
        if (bindings == null)
        {
            return arg;
        }

        // The variable is kept if its type is not bindable or no binding matches.
        IBindableType genericType = arg.BaseType as IBindableType;

        if (genericType != null)
        {
            IType boundType = genericType.TypeByBindingParameters(bindings);

            if (boundType != null)
            {
                return arg.NewVariableByBindingType(boundType);
            }
        }

        return arg;
    }

    /// <summary>
    /// The getter returns the internal copy. The setter copies the given dictionary and rebinds the
    /// stored variable lists at once.
    /// </summary>
    public IDictionary<IType, IType> TypeBindings
    {
        get { return bindings; }
        set
        {
            // Rebinding works on the current lists, so a second non-null assignment binds
            // variables that earlier bindings may already have replaced.
            if (value != null)
            {
                bindings = new Dictionary<IType, IType>(value);

                List<IVariable> newArgs = new List<IVariable>();

                // Each local is passed through FixVariableUsingBindings, and the rebound copies
                // replace the local list.
                foreach (IVariable item in this.localVariables)
                {
                    newArgs.Add(FixVariableUsingBindings(item));
                }

                localVariables = newArgs;

                List<IVariable> newLocals = new List<IVariable>();

                // Arguments get the same treatment, and the resulting list replaces the argument
                // list.
                foreach (IVariable item in this.arguments)
                {
                    newLocals.Add(FixVariableUsingBindings(item));
                }

                this.arguments = newLocals;
            }
            else
            {
                // Clearing only drops the dictionary. The argument and local lists keep whatever
                // variables the last binding produced.
                bindings = null;
            }
        }
    }

    /// <summary>
    /// Setting this changes the receiver variable used by later translations. Code points created
    /// earlier keep the old thisContext.
    /// </summary>
    public IType TypeForMethod
    {
        get
        {
            return declaringType;
        }
        set
        {
            declaringType = value;
            thisContext = new TypeVariable(declaringType);
        }
    }

    /// <summary>
    /// Resets only the outermost TryBlock stored for each try start. Any reset of wrapped inner
    /// blocks depends on TryBlock itself.
    /// </summary>
    public void ResetCodeBlocks()
    {
        foreach (TryBlock item in controlBlocks.Values)
        {
            item.ResetControlStates();
        }
    }

    /// <summary>
    /// Both enumerators are built from the method body and this reader, so the generic and
    /// non-generic forms behave alike.
    /// </summary>
    IEnumerator<ICodePoint> IEnumerable<ICodePoint>.GetEnumerator()
    {
        return new InstructionEnumerator(this.methodBody, this);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return new InstructionEnumerator(this.methodBody, this);
    }

    /// <summary>
    /// Expects the IL slot numbering, where an instance method's slot 0 is this. Callers pass a
    /// Cecil parameter Index + 1. For an instance method that Index does not count this, so Index 0
    /// maps to slot 1 and then to arguments[0]. For a static method slot 1 also maps to
    /// arguments[0].
    /// </summary>
    private IVariable GetArgumentInternal(int index)
    {
        // In a static method, index 0 is not treated as this and would read arguments[-1].
        if (!methodBody.Method.IsStatic && index == 0)
        {
            return thisContext;
        }

        return arguments[index - 1];
    }

    /// <summary>
    /// Takes the raw slot number from ldarg.0 through ldarg.3. Example: ldarg.2 in an instance
    /// method decrements to 1 and loads arguments[1]. In a static method it loads arguments[2].
    /// </summary>
    private ICodePoint LDArgument(int index, Instruction instruction)
    {
        if (!methodBody.Method.IsStatic)
        {
            if (index == 0)
            {
                return new LoadSequence(instruction.Offset, instruction.Next.Offset, thisContext, UnspecifiedVariable.GetInstance());
            }

            // Skips the implicit this slot so the index lines up with the argument list.
            index--;
        }

        return new LoadSequence(instruction.Offset, instruction.Next.Offset, arguments[index], UnspecifiedVariable.GetInstance());
    }

    /// <summary>
    /// The index comes directly from the opcode or the Cecil VariableReference and is used as a
    /// position in the local list.
    /// </summary>
    private ICodePoint LDLocal(int index, Instruction instruction)
    {
        return new LoadSequence(instruction.Offset, instruction.Next.Offset, localVariables[index], UnspecifiedVariable.GetInstance());
    }

    /// <summary>
    /// Goes through GetArgumentInternal with Index + 1 and also applies the current bindings to the
    /// variable found.
    /// </summary>
    private ICodePoint STArg(ParameterReference arg, Instruction instruction)
    {
        return new DestinationStep(instruction.Offset, instruction.Next.Offset, FixVariableUsingBindings(GetArgumentInternal(arg.Index + 1)));
    }

    /// <summary>
    /// Models a store as a DestinationStep into the local at that position.
    /// </summary>
    private ICodePoint STLoc(int index, Instruction instruction)
    {
        return new DestinationStep(instruction.Offset, instruction.Next.Offset, localVariables[index]);
    }

    /// <summary>
    /// Builds one code point per instruction. Most cases pass the instruction's offset and the
    /// offset of instruction.Next as its fall-through successor. Cases that can end a body, namely
    /// ret, throw, rethrow, br, leave, endfinally and endfilter, never read Next.
    /// </summary>
    internal ICodePoint Translate(Instruction instruction)
    {
        ICodePoint block;
        OpCode opCode = instruction.OpCode;
        Code code = opCode.Code;

        // Any opcode without a case reaches the default branch and throws
        // InvalidOperationException.
        switch (code)
        {
        case Code.Nop:
            block = new NoOpSequence(instruction.Offset, instruction.Next.Offset);
            break;

        // The constructor is resolved within the bound declaring type, so a constructor of a
        // generic instance refers to the bound owner.
        case Code.Newobj:
            {
                MethodReference methodReference = (MethodReference)instruction.Operand;
                IType ownerFromReference = FixTypeReferenceUsingBindings(methodReference.DeclaringType);
                IMethodReference methodBinding = CecilClass.ResolveMethodInType(methodReference, ownerFromReference, typeResolver);

                block = new NewObjectNode(instruction.Offset, instruction.Next.Offset, methodBinding, ownerFromReference);

                // Value-type construction is flagged, because newobj on a struct produces a value
                // rather than a heap reference.
                if (methodReference.DeclaringType.IsValueType)
                {
                    ((NewObjectNode)block).SetValueType(true);
                }

                break;
            }

        case Code.Initobj:
            {
                // initobj only needs the bound type being initialised.
                IType initType = FixTypeReferenceUsingBindings((TypeReference)instruction.Operand);

                block = new TypeOperandNode(instruction.Offset, instruction.Next.Offset, initType);
                break;
            }

        case Code.Newarr:
            {
                IType newArr = FixTypeReferenceUsingBindings((TypeReference)instruction.Operand);

                // A newarr array is recorded as one-dimensional, with an Int32 index type and the
                // bound element type.
                block = new ArrayAllocationNode(instruction.Offset, instruction.Next.Offset,
                                                new ArrayElementType(newArr, arrayType, 1, typeResolver.ValueType(TypeCategory.Int32), iListTypeDeclaration, typeResolver));
                break;
            }

        // localloc is modelled only by its Int32-category result.
        case Code.Localloc:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32));
            break;

        // The cases from here to ldnull push a fresh value of a fixed type with no source
        // variable.
        case Code.Sizeof:
            block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32), UnspecifiedVariable.GetInstance());
            break;

        case Code.Mkrefany:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.TypedReference));
            break;

        case Code.Refanyval:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.NativeInt));
            break;

        case Code.Ldstr:
            block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, typeResolver.TypeWithName("System.String"), UnspecifiedVariable.GetInstance());
            break;

        case Code.Pop:
            // pop is a load from an unspecified value into a null destination, which discards the
            // top of the stack.
            block = new LoadSequence(instruction.Offset, instruction.Next.Offset, UnspecifiedVariable.GetInstance(), (IVariable)null);
            break;

        case Code.Ldnull:
            block = new NullNode(instruction.Offset, instruction.Next.Offset);
            break;

        // The short ldarg forms use raw slot numbers through LDArgument. The long forms below use
        // the Cecil parameter operand plus one.
        case Code.Ldarg_0:
            block = LDArgument(0, instruction);
            break;

        case Code.Ldarg_1:
            block = LDArgument(1, instruction);
            break;

        case Code.Ldarg_2:
            block = LDArgument(2, instruction);
            break;

        case Code.Ldarg_3:
            block = LDArgument(3, instruction);
            break;

        case Code.Ldarg_S:
        case Code.Ldarg:
            block = new LoadSequence(instruction.Offset, instruction.Next.Offset, GetArgumentInternal(((ParameterReference)instruction.Operand).Index + 1), UnspecifiedVariable.GetInstance());
            break;

        case Code.Ldarga_S:
        case Code.Ldarga:
            // Address loads of an argument reuse the same slot mapping but build a
            // VariableLoadNode instead of a LoadSequence.
            block = new VariableLoadNode(instruction.Offset, instruction.Next.Offset, GetArgumentInternal(((ParameterReference)instruction.Operand).Index + 1));
            break;

        case Code.Ldloc_0:
            block = LDLocal(0, instruction);
            break;

        case Code.Ldloc_1:
            block = LDLocal(1, instruction);
            break;

        case Code.Ldloc_2:
            block = LDLocal(2, instruction);
            break;

        case Code.Ldloc_3:
            block = LDLocal(3, instruction);
            break;

        case Code.Ldloc_S:
        case Code.Ldloc:
            block = LDLocal(((VariableReference)instruction.Operand).Index, instruction);
            break;

        case Code.Ldloca_S:
        case Code.Ldloca:
            {
                int index = ((VariableReference)instruction.Operand).Index;
                block = new VariableLoadNode(instruction.Offset, instruction.Next.Offset, localVariables[index]);
                break;
            }

        case Code.Ldfld:
            {
                // Instance field loads resolve the field to a variable, bind it, and attach
                // NullReferenceException for the case where the object reference is null.
                IVariable thistype = (IVariable)FieldHelper.VariableForReference((FieldReference)instruction.Operand, typeResolver);

                block = new FieldAccessNode(instruction.Offset, instruction.Next.Offset, FixVariableUsingBindings(thistype), nullReferenceExceptionType);
                break;
            }

        case Code.Ldflda:
            {
                IVariable thistype = (IVariable)FieldHelper.VariableForReference((FieldReference)instruction.Operand, typeResolver);

                // ldflda shares the ldfld node and is then marked as loading an address instead of
                // a value.
                block = new FieldAccessNode(instruction.Offset, instruction.Next.Offset, FixVariableUsingBindings(thistype), nullReferenceExceptionType);
                ((FieldAccessNode)block).SetLoadsAddress(true);
                break;
            }

        case Code.Ldsfld:
            {
                IVariable thistype = (IVariable)FieldHelper.VariableForReference((FieldReference)instruction.Operand, typeResolver);

                // Static field loads need no object reference, so they are plain LoadSequence
                // nodes with no exception type.
                block = new LoadSequence(instruction.Offset, instruction.Next.Offset, FixVariableUsingBindings(thistype), UnspecifiedVariable.GetInstance());
                break;
            }

        // The static field address load does not pass the field variable through the bindings.
        case Code.Ldsflda:
            block = new VariableLoadNode(instruction.Offset, instruction.Next.Offset, FieldHelper.VariableForReference((FieldReference)instruction.Operand, typeResolver));
            break;

        // Integer constants record a known value state when it matters: 0 gives Zero, 1 gives One,
        // and other values get no state.
        case Code.Ldc_I4:
            block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32), UnspecifiedVariable.GetInstance());

            // The operand of ldc.i4 is boxed as int, so this cast matches Cecil's representation.
            switch ((int)instruction.Operand)
            {
                case 0:
                    ((NewObjectSequence)block).SetOwner(IntegralState.Zero);
                    break;

                case 1:
                    ((NewObjectSequence)block).SetOwner(IntegralState.One);
                    break;
            }
            break;

        case Code.Ldc_I4_S:
            block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32), UnspecifiedVariable.GetInstance());

            // ldc.i4.s carries an sbyte operand, so the switch casts to sbyte before testing 0 and
            // 1.
            switch ((sbyte)instruction.Operand)
            {
                case 0:
                    ((NewObjectSequence)block).SetOwner(IntegralState.Zero);
                    break;

                case 1:
                    ((NewObjectSequence)block).SetOwner(IntegralState.One);
                    break;
            }
            break;

        case Code.Ldc_I4_0:
            block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32), UnspecifiedVariable.GetInstance());
            ((NewObjectSequence)block).SetOwner(IntegralState.Zero);
            break;

        case Code.Ldc_I4_1:
            block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32), UnspecifiedVariable.GetInstance());
            ((NewObjectSequence)block).SetOwner(IntegralState.One);
            break;

        case Code.Ldc_I4_M1:
        case Code.Ldc_I4_2:
        case Code.Ldc_I4_3:
        case Code.Ldc_I4_4:
        case Code.Ldc_I4_5:
        case Code.Ldc_I4_6:
        case Code.Ldc_I4_7:
        case Code.Ldc_I4_8:
            // Every opcode in this group pushes a fixed non-zero value from -1 to 8, so it is
            // marked NonZero without reading an operand.
            block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32), UnspecifiedVariable.GetInstance());
            //No check for zero, since the I4_0 case covers this.
            ((NewObjectSequence)block).SetOwner(IntegralState.NonZero);
            break;

        case Code.Ldc_I8:
            {
                block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int64), UnspecifiedVariable.GetInstance());

                // The operand of ldc.i8 is boxed as long.
                long val = (long)instruction.Operand;

                // The range check runs before the int cast. Without it, 4294967296 would truncate
                // to 0 and be marked Zero.
                if (1 >= val && val >= 0)
                {
                    switch ((int)val)
                    {
                        case 0:
                            ((NewObjectSequence)block).SetOwner(IntegralState.Zero);
                            break;

                        case 1:
                            ((NewObjectSequence)block).SetOwner(IntegralState.One);
                            break;
                    }
                }

                break;
            }

        case Code.Ldc_R4:
        case Code.Ldc_R8:
            block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Float), UnspecifiedVariable.GetInstance());
            break;

        // All of these indirect integer loads, including the native-int form, produce a result of
        // the Int32 category.
        case Code.Ldind_I1:
        case Code.Ldind_U1:
        case Code.Ldind_I2:
        case Code.Ldind_U2:
        case Code.Ldind_I4:
        case Code.Ldind_U4:
        case Code.Ldind_I:
            block = new IndirectLoadNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32));
            break;

        case Code.Ldind_I8:
            block = new IndirectLoadNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int64));
            break;

        case Code.Ldind_R4:
        case Code.Ldind_R8:
            block = new IndirectLoadNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Float));
            break;

        case Code.Ldind_Ref:
            block = new IndirectLoadNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.ObjectReference));
            break;

        case Code.Ldobj:
            block = new IndirectLoadNode(instruction.Offset, instruction.Next.Offset, CecilClass.ResolveType((TypeReference)instruction.Operand, typeResolver));
            break;

        // The handle type depends on the operand kind: type, method or field.
        case Code.Ldtoken:
            if (instruction.Operand is TypeReference)
            {
                block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, runtimeTypeHandleType, UnspecifiedVariable.GetInstance());
            }
            else if (instruction.Operand is MethodReference)
            {
                block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, runtimeMethodHandleType, UnspecifiedVariable.GetInstance());
            }
            else if (instruction.Operand is FieldReference)
            {
                block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, runtimeFieldHandleType, UnspecifiedVariable.GetInstance());
            }
            else
            {
                // Any other operand kind is reported with its runtime type name.
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.UnexpectedTokenOperand(), instruction.Operand.GetType().Name));
            }

            break;

        // Element loads of every kind become an ExceptionThrowNode carrying
        // NullReferenceException, with no element type recorded.
        case Code.Ldelem_I1:
        case Code.Ldelem_U1:
        case Code.Ldelem_I2:
        case Code.Ldelem_U2:
        case Code.Ldelem_I4:
        case Code.Ldelem_U4:
        case Code.Ldelem_I8:
        case Code.Ldelem_I:
        case Code.Ldelem_R4:
        case Code.Ldelem_R8:
        case Code.Ldelem_Ref:
        case Code.Ldelem_Any:
            block = new ExceptionThrowNode(instruction.Offset, instruction.Next.Offset, nullReferenceExceptionType);
            break;

        // ldelema is the same node, marked as loading an address.
        case Code.Ldelema:
            block = new ExceptionThrowNode(instruction.Offset, instruction.Next.Offset, nullReferenceExceptionType);
            ((ExceptionThrowNode)block).SetLoadsAddress(true);
            break;

        // A function pointer is pushed as an Int32-category value that is marked NonZero.
        case Code.Ldftn:
            block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32), UnspecifiedVariable.GetInstance());
            ((NewObjectSequence)block).SetOwner(IntegralState.NonZero);
            break;

        case Code.Cpobj:
            block = new CopyObjectNode(instruction.Offset, instruction.Next.Offset);
            break;

        case Code.Starg:
        case Code.Starg_S:
            block = STArg((ParameterReference)instruction.Operand, instruction);
            break;

        case Code.Stloc_0:
            block = STLoc(0, instruction);
            break;

        case Code.Stloc_1:
            block = STLoc(1, instruction);
            break;

        case Code.Stloc_2:
            block = STLoc(2, instruction);
            break;

        case Code.Stloc_3:
            block = STLoc(3, instruction);
            break;

        case Code.Stloc_S:
        case Code.Stloc:
            block = STLoc(((VariableReference)instruction.Operand).Index, instruction);
            break;

        // Instance field stores bind the field variable and cast it to IAddressable for the
        // FieldStoreStep.
        case Code.Stfld:
            block = new FieldStoreStep(instruction.Offset, instruction.Next.Offset,
                (IAddressable)FixVariableUsingBindings((IVariable)FieldHelper.VariableForReference((FieldReference)instruction.Operand, typeResolver)));
            break;

        // Static field stores are a LoadSequence from the unspecified stack value into the bound
        // field variable, which mirrors ldsfld with source and destination swapped.
        case Code.Stsfld:
            block = new LoadSequence(instruction.Offset, instruction.Next.Offset, UnspecifiedVariable.GetInstance(),
                FixVariableUsingBindings((IVariable)FieldHelper.VariableForReference((FieldReference)instruction.Operand, typeResolver)));
            break;

        // Element stores of every kind share one ArrayCreationStep carrying
        // NullReferenceException.
        case Code.Stelem_I:
        case Code.Stelem_I1:
        case Code.Stelem_I2:
        case Code.Stelem_I4:
        case Code.Stelem_I8:
        case Code.Stelem_R4:
        case Code.Stelem_R8:
        case Code.Stelem_Ref:
        case Code.Stelem_Any:
            block = new ArrayCreationStep(instruction.Offset, instruction.Next.Offset, nullReferenceExceptionType);
            break;

        // Indirect stores of every width become the same ReferenceCopyStep, with no type recorded.
        case Code.Stind_Ref:
        case Code.Stind_I1:
        case Code.Stind_I2:
        case Code.Stind_I4:
        case Code.Stind_I8:
        case Code.Stind_R4:
        case Code.Stind_R8:
        case Code.Stind_I:
            block = new ReferenceCopyStep(instruction.Offset, instruction.Next.Offset);
            break;

        case Code.Stobj:
            block = new ReferenceCopyStep(instruction.Offset, instruction.Next.Offset);
            break;

        // dup is modelled by a PopNode.
        case Code.Dup:
            block = new PopNode(instruction.Offset, instruction.Next.Offset);
            break;

        case Code.Add:
        case Code.Sub:
        case Code.Mul:
        case Code.Div:
        case Code.Div_Un:
        case Code.Rem:
        case Code.Rem_Un:
        case Code.And:
        case Code.Or:
        case Code.Xor:
        case Code.Add_Ovf:
        case Code.Add_Ovf_Un:
        case Code.Mul_Ovf:
        case Code.Mul_Ovf_Un:
        case Code.Sub_Ovf:
        case Code.Sub_Ovf_Un:
            // Arithmetic and bitwise operators, both checked and unchecked, share one node whose
            // operands are expected to have matching types.
            block = new BinaryOperationNode(instruction.Offset, instruction.Next.Offset);
            break;

        case Code.Shl:
        case Code.Shr:
        case Code.Shr_Un:
            // A shift's amount may differ in type from the value being shifted, so the same-type
            // requirement is switched off.
            block = new BinaryOperationNode(instruction.Offset, instruction.Next.Offset);
            ((BinaryOperationNode)block).SetSameOperandTypes(false);
            break;

        // neg and not replace one value with another of the same type, so they are treated as
        // no-ops.
        case Code.Neg:
        case Code.Not:
            block = new NoOpSequence(instruction.Offset, instruction.Next.Offset);
            break;

        // Each conversion group maps to the category of its result. Small signed targets widen to
        // Int32 and small unsigned targets to UInt32, as on the IL evaluation stack.
        case Code.Conv_Ovf_I_Un:
        case Code.Conv_I:
        case Code.Conv_Ovf_I:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.NativeInt));
            break;

        case Code.Conv_I1:
        case Code.Conv_I2:
        case Code.Conv_I4:
        case Code.Conv_Ovf_I1_Un:
        case Code.Conv_Ovf_I2_Un:
        case Code.Conv_Ovf_I4_Un:
        case Code.Conv_Ovf_I1:
        case Code.Conv_Ovf_I2:
        case Code.Conv_Ovf_I4:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32));
            break;

        case Code.Conv_I8:
        case Code.Conv_Ovf_I8_Un:
        case Code.Conv_Ovf_I8:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int64));
            break;

        case Code.Conv_U4:
        case Code.Conv_Ovf_U1_Un:
        case Code.Conv_Ovf_U2_Un:
        case Code.Conv_Ovf_U4_Un:
        case Code.Conv_Ovf_U1:
        case Code.Conv_Ovf_U2:
        case Code.Conv_Ovf_U4:
        case Code.Conv_U2:
        case Code.Conv_U1:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.UInt32));
            break;

        case Code.Conv_U8:
        case Code.Conv_Ovf_U8_Un:
        case Code.Conv_Ovf_U8:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.UInt64));
            break;

        case Code.Conv_Ovf_U_Un:
        case Code.Conv_Ovf_U:
        case Code.Conv_U:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.NativeUInt));
            break;

        case Code.Conv_R4:
        case Code.Conv_R8:
        case Code.Conv_R_Un:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Float));
            break;

        // Boxing records the bound value type together with the base used for the boxed value.
        // Enums use System.Enum and every other type uses System.ValueType.
        case Code.Box:
            {
                IType box = FixTypeReferenceUsingBindings((TypeReference)instruction.Operand);

                // BaseType can be null, so it is checked before the comparison.
                if (box.BaseType != null && box.BaseType.Equals(enumType))
                {
                    block = new TypeInitNode(instruction.Offset, instruction.Next.Offset, box, enumType);
                }
                else
                {
                    block = new TypeInitNode(instruction.Offset, instruction.Next.Offset, box, valueTypeType);
                }

                break;
            }

        // unbox.any and unbox share CheckedCastStep with both exception types. The last flag is
        // false here and true for unbox, which yields an address.
        case Code.Unbox_Any:
            {
                IType unboxAny = FixTypeReferenceUsingBindings((TypeReference)instruction.Operand);
                block = new CheckedCastStep(instruction.Offset, instruction.Next.Offset, unboxAny, nullReferenceExceptionType, invalidCastExceptionType, false);
                break;
            }

        case Code.Unbox:
            {
                IType boundBox = FixTypeReferenceUsingBindings((TypeReference)instruction.Operand);
                block = new CheckedCastStep(instruction.Offset, instruction.Next.Offset, boundBox, nullReferenceExceptionType, invalidCastExceptionType, true);
                break;
            }

        case Code.Ldlen:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.NativeUInt));
            break;

        case Code.Ldvirtftn:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.NativeUInt));
            break;

        case Code.Refanytype:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.TypedReference));
            break;

        case Code.Castclass:
            {
                IType castType = FixTypeReferenceUsingBindings((TypeReference)instruction.Operand);
                block = new CastNode(instruction.Offset, instruction.Next.Offset, castType, invalidCastExceptionType);
                break;
            }

        // isinst uses the castclass node but is marked as not throwing on failure, because it
        // yields null instead.
        case Code.Isinst:
            {
                IType isinstType = FixTypeReferenceUsingBindings((TypeReference)instruction.Operand);
                block = new CastNode(instruction.Offset, instruction.Next.Offset, isinstType, invalidCastExceptionType);
                ((CastNode)block).SetThrowsOnFailure(false);
                break;
            }

        // ceq and cgt.un use CompareNode, and cgt.un passes an extra false. cgt, clt and clt.un
        // become a plain Int32 result node with a count of 2, matching their two operands.
        case Code.Ceq:
            block = new CompareNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32));
            break;

        case Code.Cgt_Un:
            block = new CompareNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32), false);
            break;

        case Code.Cgt:
        case Code.Clt:
        case Code.Clt_Un:
            block = new ResultNode(instruction.Offset, instruction.Next.Offset, typeResolver.ValueType(TypeCategory.Int32), 2);
            break;

        // throw takes its exception from an unspecified stack value, while rethrow uses the
        // ReferenceVariable instance. Neither has a fall-through successor.
        case Code.Throw:
            block = new ThrowSequence(instruction.Offset, UnspecifiedVariable.GetInstance());
            break;

        case Code.Rethrow:
            block = new ThrowSequence(instruction.Offset, ReferenceVariable.GetInstance());
            break;

        // An unconditional branch lists its target as the only successor.
        case Code.Br_S:
        case Code.Br:
            block = new StackPopSequence(instruction.Offset, new int[] { ((Instruction)instruction.Operand).Offset });
            break;

        // Successors are ordered as the one for a zero or false value, then the one for non-zero.
        // So brfalse passes its target first and brtrue passes its fall-through first.
        case Code.Brfalse_S:
        case Code.Brfalse:
            block = new ConditionalBranchNode(instruction.Offset, ((Instruction)instruction.Operand).Offset, instruction.Next.Offset);
            break;

        case Code.Brtrue_S:
        case Code.Brtrue:
            block = new ConditionalBranchNode(instruction.Offset, instruction.Next.Offset, ((Instruction)instruction.Operand).Offset);
            break;

        // BranchIfNode orders successors as the one for equal, then the one for not equal. So
        // bne.un puts its target second and beq puts it first.
        case Code.Bne_Un_S:
        case Code.Bne_Un:
            block = new BranchIfNode(instruction.Offset, instruction.Next.Offset, ((Instruction)instruction.Operand).Offset);
            break;

        case Code.Beq_S:
        case Code.Beq:
            block = new BranchIfNode(instruction.Offset, ((Instruction)instruction.Operand).Offset, instruction.Next.Offset);
            break;

        // Ordered comparison branches are not told apart. Each pops 2 values and lists the
        // fall-through and the target as successors.
        case Code.Bge_S:
        case Code.Bgt_S:
        case Code.Ble_S:
        case Code.Blt_S:
        case Code.Bge_Un_S:
        case Code.Bgt_Un_S:
        case Code.Ble_Un_S:
        case Code.Blt_Un_S:
        case Code.Bge:
        case Code.Bgt:
        case Code.Ble:
        case Code.Blt:
        case Code.Bge_Un:
        case Code.Bgt_Un:
        case Code.Ble_Un:
        case Code.Blt_Un:
            block = new StackPopSequence(instruction.Offset, new int[] { instruction.Next.Offset, ((Instruction)instruction.Operand).Offset }, 2);
            break;

        // The successor list starts with the fall-through offset and then adds each distinct
        // target in table order. Example: targets A, B, A with fall-through N give N, A, B.
        case Code.Switch:
            {
                List<int> offsets = new List<int>();

                offsets.Add(instruction.Next.Offset);

                foreach (Instruction target in (IEnumerable<Instruction>)instruction.Operand)
                {
                    // Duplicate targets, including one equal to the fall-through, are dropped. The
                    // pop count of 1 is the switch value.
                    if (!offsets.Contains(target.Offset))
                    {
                        offsets.Add(target.Offset);
                    }
                }
                block = new StackPopSequence(instruction.Offset, offsets, 1);
                break;
            }

        // leave records only its target offset.
        case Code.Leave:
        case Code.Leave_S:
            block = new LeaveSequence(instruction.Offset, ((Instruction)instruction.Operand).Offset);
            break;

        // endfinally and endfilter carry no successor offset.
        case Code.Endfinally:
        case Code.Endfilter:
            block = new LeaveSequence(instruction.Offset);
            break;

        // The owning type is bound first. A method on a generic instance type is then resolved
        // within that bound owner, and any other method is resolved directly.
        case Code.Call:
        case Code.Callvirt:
            {
                MethodReference methodReference = (MethodReference)instruction.Operand;
                IType ownerFromReference = FixTypeReferenceUsingBindings(methodReference.DeclaringType);
                IMethodReference methodBinding;

                if (methodReference.DeclaringType is GenericInstanceType)
                {
                    methodBinding = CecilClass.ResolveMethodInType(methodReference, ownerFromReference, typeResolver);
                }
                else
                {
                    methodBinding = CecilClass.ResolveMethod(methodReference, typeResolver);
                }

                // A generic method definition is instantiated with the current bindings when any
                // are set.
                if (bindings != null && methodBinding is IGenericDefinition<IMethodReference>)
                {
                    methodBinding = ((IGenericDefinition<IMethodReference>)methodBinding).InstanceByBindingTypes(bindings);
                }

                block = new MethodCallNode(instruction.Offset, instruction.Next.Offset, methodBinding, ownerFromReference, nullReferenceExceptionType);

                // The virtual flag is set in both branches, so its value depends only on the
                // opcode.
                if (instruction.OpCode.Code == Code.Callvirt)
                {
                    ((MethodCallNode)block).SetIsVirtual(true);
                }
                else
                {
                    ((MethodCallNode)block).SetIsVirtual(false);
                }

                // A constrained prefix is the instruction before the call, so it is looked up
                // through Previous. The prefix's own case is a no-op.
                Instruction preceeding = instruction.Previous;

                if (preceeding != null && preceeding.OpCode.Code == Code.Constrained)
                {
                    ((MethodCallNode)block).SetIsConstrained(true);
                }

                break;
            }

        case Code.Constrained:
            block = new NoOpSequence(instruction.Offset, instruction.Next.Offset);
            break;

        // The argument count for calli is the call site's parameter count, plus one when the site
        // has an implicit this. The return type is bound.
        case Code.Calli:
            {
                CallSite callSite = (CallSite)instruction.Operand;
                block = new IndirectCallNode(instruction.Offset, instruction.Next.Offset, callSite.Parameters.Count + (callSite.HasThis ? 1 : 0), FixTypeReferenceUsingBindings(callSite.ReturnType));
                break;
            }

        // Resolves the target like call, then records the current method, the target and the
        // receiver variable.
        case Code.Jmp:
            {
                MethodReference methodReference = (MethodReference)instruction.Operand;
                IType ownerFromReference = FixTypeReferenceUsingBindings(methodReference.DeclaringType);
                IMethodReference methodBinding;

                if (methodReference.DeclaringType is GenericInstanceType)
                {
                    methodBinding = CecilClass.ResolveMethodInType(methodReference, ownerFromReference, typeResolver);
                }
                else
                {
                    methodBinding = CecilClass.ResolveMethod(methodReference, typeResolver);
                }

                if (bindings != null && methodBinding is IGenericDefinition<IMethodReference>)
                {
                    methodBinding = ((IGenericDefinition<IMethodReference>)methodBinding).InstanceByBindingTypes(bindings);
                }

                block = new VirtualCallNode(instruction.Offset, method, methodBinding, thisContext);
                break;
            }

        // A return carries a value only when a return type exists and differs from
        // TypeCatalog.GetInstance(). Otherwise it is built with an explicit null.
        case Code.Ret:
            if (returnType != null && !returnType.Equals(TypeCatalog.GetInstance()))
            {
                block = new ReturnStep(instruction.Offset);
            }
            else
            {
                block = new ReturnStep(instruction.Offset, null);
            }
            break;

        // arglist pushes a RuntimeArgumentHandle value.
        case Code.Arglist:
            block = new NewObjectSequence(instruction.Offset, instruction.Next.Offset, runtimeArgumentHandleType, UnspecifiedVariable.GetInstance());
            break;

        // cpblk and initblk pop their 3 operands and fall through.
        case Code.Cpblk:
        case Code.Initblk:
            block = new StackPopSequence(instruction.Offset, new int[] { instruction.Next.Offset }, 3);
            break;

        // These opcodes and prefixes leave the modelled stack unchanged here.
        case Code.Break:
        case Code.Ckfinite:
        case Code.Unaligned:
        case Code.Volatile:
        case Code.Tail:
        case Code.No:
        case Code.Readonly:
            block = new NoOpSequence(instruction.Offset, instruction.Next.Offset);
            break;

        default:
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.UnsupportedOpCode(), instruction.OpCode.Code));
        }

        // The code point is wrapped when a try region starts at its SequenceNumber.
        TryBlock controlBlock;

        if (controlBlocks.TryGetValue(block.SequenceNumber, out controlBlock))
        {
            TryBlock deepest = controlBlock;
            // Walks down the chain built in the constructor to the innermost TryBlock for this
            // offset, which belongs to the first handler Cecil listed for the region.
            while (deepest.Body is TryBlock)
            {
                deepest = (TryBlock)deepest.Body;
            }

            // The translated instruction becomes the innermost block's body, replacing any body
            // set by an earlier Translate of the same instruction.
            deepest.SetBody(block);
            // The caller receives the outermost block in place of the instruction, so entering the
            // region means passing through every handler chain for it.
            block = controlBlock;
        }

        return block;
    }

    /// <summary>
    /// Constructs the first block which is executed, typically initialising local variables.
    /// </summary>
    public ICodePoint CreateEntryNode()
    {
        // The entry node starts at the first instruction's offset and gets the current locals.
        // Static methods get a null receiver.
        return new EntryNode(methodBody.Instructions[0].Offset, localVariables, methodBody.Method.IsStatic ? null : thisContext);
    }

    /// <summary>
    /// Builds a new reader from the current, possibly rebound, arguments and locals, and then
    /// reapplies the bindings through the setter. Try blocks are rebuilt from scratch, and the
    /// declaring type is resolved again from the Cecil method, so a type set through TypeForMethod
    /// is not carried over.
    /// </summary>
    public ICodeSequence Clone()
    {
        return new MethodBodyReader(method, methodBody, arguments, localVariables, returnType, typeResolver)
        {
            TypeBindings = this.TypeBindings
        };
    }
}
