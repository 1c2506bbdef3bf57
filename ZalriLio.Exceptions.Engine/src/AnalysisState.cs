/*
 * Holds the variable values at one point of a data-flow analysis as a chain of states, where each
 * state keeps only what was written at that point and reads fall back to its ancestors. All states
 * in a chain share one variable-to-slot map and one slot counter, so a slot index means the same
 * variable everywhere. Store, Empty, Load and MergeValue write into this state's own slots.
 * CreateFollowingState starts a child, and MergeFrom folds another branch back in and reports
 * whether anything changed.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Analysis;

internal class AnalysisState : IDataFlowState, IMessageReceiver
{
    /// <summary>
    /// Null only for a root; lookups walk these links upward.
    /// </summary>
    private readonly AnalysisState parent;

    private ITypeProvider typeProvider;

    /// <summary>
    /// Shared with every descendant, so a variable's index is fixed across the whole chain.
    /// </summary>
    private readonly Dictionary<IVariable, Int32> slotIndices;

    /// <summary>
    /// Kept in a class so every state in the chain increments one shared count.
    /// </summary>
    private SlotCounter slotCounter;

    /// <summary>
    /// Sparse: it may be null or shorter than the count, and a null entry means the value lives in
    /// an ancestor.
    /// </summary>
    private IValueSet[] slots;

    private Dictionary<string, object> intermediateState;

    private IMessageReceiver messageReceiver;

    private IType returnType;

    /// <summary>
    /// Copied from the parent at creation; MergeFrom reports a change when the parent's version is
    /// higher.
    /// </summary>
    private Int32 version;

    /// <summary>
    /// Once set, a volatile variable that this state does not hold resolves to its default instead
    /// of an ancestor's value.
    /// </summary>
    private bool volatileReset;

    public
    AnalysisState(
        ITypeProvider typeProvider,
        IType returnType
        ) :
        this( null )
    {
        // The root presets the two special variables in slots 0 and 1 and sets the count to 2, so
        // the next new variable gets index 2.
        this.slotIndices = new Dictionary<IVariable, Int32>(100);
        this.slotIndices[UnspecifiedVariable.GetInstance()] = 0;
        this.slotIndices[ReferenceVariable.GetInstance()] = 1;

        this.slots = new IValueSet[2];
        this.slots[0] = UnspecifiedVariable.GetInstance().CreateValue();
        this.slots[1] = ReferenceVariable.GetInstance().CreateValue();

        this.slotCounter = new SlotCounter();
        this.slotCounter.count = 2;

        this.typeProvider = typeProvider;
        this.returnType = returnType;
    }

    public
    AnalysisState(
        AnalysisState parent
        )
    {
        this.parent = parent;
        
        // A child copies the receiver and version now, so a receiver set later on the parent does
        // not reach children that already exist.
        if ( parent != null )
        {
            this.slotCounter = parent.slotCounter;
            this.slotIndices = parent.slotIndices;
            this.messageReceiver = parent.messageReceiver;
            this.version = parent.version;
        }
    }

    public
    void
    ClearSlots()
    {
        this.slots = null;
    }

    public IValueSet ValueForVariable(IVariable var)
    {
        if (var == null)
        {
            throw new ArgumentNullException("var", ZalriLio.Exceptions.Strings.ExceptionMessages.bE());
        }
        AnalysisState state = this;
        Int32 index;
        // A variable with no slot anywhere in the chain has no value.
        if (!this.slotIndices.TryGetValue(var, out index))
        {
            return null;
        }
        Int32 depth = 0;
        while (state != null)
        {
            if ((state.slots != null) && (index < state.slots.Length))
            {
                IValueSet value;
                if ((value = state.slots[index]) != null)
                {
                    // When the value is found more than three levels up, it is cached here as the
                    // same object, so the next read stops at this state.
                    if (depth > 3)
                    {
                        index = this.EnsureSlot(var);
                        this.slots[index] = value;
                    }
                    return value;
                }
            }
            // This is checked after the state's own slot, so a value stored after a reset still
            // wins.
            if (state.volatileReset && var.IsVolatile)
            {
                return var.LoadDefaultValue(this.TypeProvider);
            }
            state = state.parent;
            depth++;
        }
        return null;
    }

    private int EnsureSlot(IVariable variable)
    {
        Int32 index;
        IValueSet[] destArray;
        if (!this.slotIndices.TryGetValue(variable, out index))
        {
            // For example, with a count of 5 the variable gets index 5 and the count becomes 6. A
            // null or short array is then replaced by one of length 10 that keeps the old entries.
            index = this.slotCounter.count++;
            this.slotIndices[variable] = index;
        }
        if (this.slots == null)
        {
            this.slots = new IValueSet[this.slotCounter.count + 4];
        }
        else if (this.slots.Length <= index)
        {
            destArray = new IValueSet[this.slotCounter.count + 4];
            this.slots.CopyTo(destArray, 0);
            this.slots = destArray;
        }
        return index;
    }

    public void Store(IVariable variable, IValueSet valueSet)
    {
        Int32 index = this.EnsureSlot(variable);
        // The current value may belong to an ancestor, so the update goes into a clone and only
        // this state's slot receives it.
        if (variable.StoreInClone)
        {
            IValueSet current = this.ValueForVariable(variable);
            if (current == null)
            {
                current = variable.CreateValue();
            }
            IValueSet updated = current.Clone();
            updated.Store(valueSet);
            this.slots[index] = updated;
        }
        else
        {
            this.slots[index] = valueSet;
        }
    }

    public void Empty(IVariable variable)
    {
        IValueSet current = this.ValueForVariable(variable);
        if (current == null)
        {
            current = variable.CreateValue();
        }
        IValueSet emptied = current.Clone();
        emptied.Empty();
        Int32 index = this.EnsureSlot(variable);
        this.slots[index] = emptied;
    }

    public IValueSet Load(IVariable variable)
    {
        IValueSet maybenullValue = this.ValueForVariable(variable);
        if (maybenullValue == null)
        {
            maybenullValue = variable.LoadDefaultValue(this.TypeProvider);
        }
        // Neither a stored nor a default value exists, and the analysis treats this as an
        // unsupported case.
        if (maybenullValue == null)
        {
            throw new AlgorithmNotUnderstoodException(ZalriLio.Exceptions.Strings.ExceptionMessages.aC());
        }
        if (!variable.StoreInClone)
        {
            return maybenullValue;
        }
        // Load runs on a clone, which is stored here, and its result is returned.
        IValueSet clone = maybenullValue.Clone();
        IValueSet loaded = clone.Load();
        Int32 index = this.EnsureSlot(variable);
        this.slots[index] = clone;
        return loaded;
    }

    public bool
    MergeValue(
        IVariable valueSetId,
        IValueSet state,
        ITypeProvider typeProvider
        )
    {
        Int32 index;
        IValueSet left = this.ValueForVariable( valueSetId );
        if ( left == null )
        {
            left = valueSetId.LoadDefaultValue( typeProvider );
        }

        // With no existing or default value, a clone of the incoming set is stored and counts as a
        // change.
        if (left == null)
        {
            index = this.EnsureSlot( valueSetId );
            this.slots[index] = state.Clone();
            return true;
        }

        // The same object or equal contents leaves nothing to merge.
        if ( ( (object)left == (object)state )
            ||
            left.Equals( (object)state )
            )
        {
            return false;
        }

        IValueSet clone = left.Clone();
        
        bool changed = clone.CombineWith( state, typeProvider );

        index = this.EnsureSlot( valueSetId );
        this.slots[index] = clone;

        return changed;
    }

    public ITypeProvider TypeProvider
    {
        get
        {
            // Inherited lazily from the nearest ancestor that has one, then cached; ReturnType
            // works the same way.
            if ((this.typeProvider == null) && (this.parent != null))
            {
                return (this.typeProvider = this.parent.TypeProvider);
            }
            return this.typeProvider;
        }
    }

    public
    IDictionary<string, object>
    IntermediateState
    {
        get
        {
            // Not inherited: each state gets its own dictionary, created on first use.
            if ( intermediateState == null )
            {
                intermediateState = new Dictionary<string, object>();
            }

            return intermediateState;
        }
    }

    public IType ReturnType
    {
        get
        {
            if ((this.returnType == null) && (this.parent != null))
            {
                this.returnType = this.parent.ReturnType;
            }
            return this.returnType;
        }
    }

    public void ResetVolatileVariables()
    {
        // Only slots this state holds are replaced with defaults; for volatile values held in
        // ancestors, the flag takes effect in ValueForVariable.
        volatileReset = true;
        if (slots != null)
        {
            foreach (KeyValuePair<IVariable, Int32> entry in this.slotIndices)
            {
                if (entry.Key.IsVolatile && entry.Value < slots.Length && slots[entry.Value] != null)
                {
                    slots[entry.Value] = entry.Key.LoadDefaultValue(TypeProvider);
                }
            }
        }
    }

    public IDataFlowState CreateFollowingState()
    {
        return	new AnalysisState(	this	)	;
    }

    bool IDataFlowState.MergeWith(IDataFlowState state, ITypeProvider typeProvider)
    {
        return this.MergeFrom((AnalysisState)state, typeProvider);
    }

    public bool MergeFrom(AnalysisState other, ITypeProvider typeProvider)
    {
        // The flag is sticky: if either branch reset its volatile variables, the merged state is
        // reset too.
        if (this.volatileReset != other.volatileReset)
        {
            this.volatileReset = true;
        }
        List<KeyValuePair<Int32, IValueSet>> list = new List<KeyValuePair<Int32, IValueSet>>();
        for (Int32 slot = 0; slot < this.slotCounter.count; slot++)
        {
            // Takes the nearest value in the other branch and stops at this state, so values that
            // this state already provides as an ancestor are not collected.
            for (AnalysisState state = other; (state != null) && (state != this); state = state.parent)
            {
                if (((state.slots != null) && (slot < state.slots.Length)) && (state.slots[slot] != null))
                {
                    list.Add(new KeyValuePair<Int32, IValueSet>(slot, state.slots[slot]));
                    break;
                }
            }
        }
        bool flag = false;
        if (list.Count > 0)
        {
            if (this.slots == null)
            {
                this.slots = new IValueSet[this.slotCounter.count + 4];
            }
            else if (this.slots.Length < this.slotCounter.count)
            {
                IValueSet[] grown = new IValueSet[this.slotCounter.count + 4];
                this.slots.CopyTo(grown, 0);
                this.slots = grown;
            }
            foreach (KeyValuePair<Int32, IValueSet> entry in list)
            {
                IValueSet own = this.slots[entry.Key];
                // An own value that is the incoming object is kept as it is; otherwise a clone is
                // combined, so the stored object is not changed in place.
                IValueSet merged = ((own == null) || (own == entry.Value)) ? own : own.Clone();
                // With no own value, the nearest ancestor's value is cloned and used as the
                // starting point.
                for (AnalysisState ancestor = this.parent; (ancestor != null) && (merged == null); ancestor = ancestor.parent)
                {
                    if (((ancestor.slots != null) && (entry.Key < ancestor.slots.Length)) && (ancestor.slots[entry.Key] != null))
                    {
                        merged = ancestor.slots[entry.Key].Clone();
                    }
                }
                if (merged != null)
                {
                    if (((merged != entry.Value) && merged.CombineWith(entry.Value, typeProvider)) && !flag)
                    {
                        flag = true;
                    }
                    this.slots[entry.Key] = merged;
                    continue;
                }
                this.slots[entry.Key] = entry.Value.Clone();
            }
        }
        // Adopting a newer parent version counts as a change even if no slot changed; otherwise a
        // real change raises the version by one.
        if ((this.parent != null) && (this.parent.version > this.version))
        {
            this.version = this.parent.version;
            flag = true;
        }
        else if (flag)
        {
            this.version++;
        }

        return flag;
    }

    public void AddWarning(EngineWarning warning, params object[] information)
    {
        // Without a receiver, the message is dropped.
        if (this.messageReceiver != null)
        {
            this.messageReceiver.AddWarning(warning, information);
        }
    }

    public void AddError(EngineError error, params object[] information)
    {
        if (this.messageReceiver != null)
        {
            this.messageReceiver.AddError(error, information);
        }
    }

    public void
    SetMessageReceiver(
        IMessageReceiver messagesReceiver
        )
    {
        this.messageReceiver = messagesReceiver;
    }

    private class SlotCounter
    {
        public Int32 count;
    }
}
