/*
 * Two cooperating pieces live here. ExceptionCache is a single process-wide store, guarded by one
 * lock, that records per assembly which members have been hit and saves each assembly's set to its
 * own binary file, stamped with the write time of a registered source file. ExceptionFlowState is
 * the control-flow side of the exception analysis: it keeps a stack of active code blocks that
 * forks share until one of them changes it, gathers return values and by-reference parameter
 * values, and routes thrown exceptions. A throw runs on a fork, finds catching blocks with
 * CodeBlocksForException, enters them through BranchToActiveExceptionBlock, and passes what is
 * left through finally or fault blocks or out of the method.
 */
using System;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Analysis;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// Only the static instance is used; RecordHit and IsRecorded load an assembly's data from disk the
/// first time its key is seen, and FlushDirty writes back the assemblies changed since their last
/// write.
/// </summary>
internal sealed class ExceptionCache
{
    /// <summary>
    /// Created once when the type is initialised; GetInstance hands out this same object to every
    /// caller.
    /// </summary>
    private static ExceptionCache instance = new ExceptionCache();

    public static ExceptionCache GetInstance()
    {
        return instance;
    }
    /// <summary>
    /// Guards all three dictionaries below. Every public member takes it, and WriteStoreForAssembly
    /// takes it again; that works when it is called from FlushDirty because a Monitor lock is
    /// re-entrant on the same thread.
    /// </summary>
    private readonly object locker = new System.Object();
    /// <summary>
    /// Assembly key to member key to flag. Entries are filled lazily from disk; only whether a
    /// member key is present is ever read back.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, bool>> assemblyStore =
        new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, bool>>(100);
    /// <summary>
    /// Assembly key to the path of a file whose last write time is saved with the data and checked
    /// when the data is read.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<string, string> storeFiles =
        new System.Collections.Generic.Dictionary<string, string>();
    /// <summary>
    /// True for an assembly whose store has changed since it was last written successfully;
    /// FlushDirty sets it back to false after a write.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<string, bool> dirtyAssemblies =
        new System.Collections.Generic.Dictionary<string, bool>(100);

	/// <summary>
	/// The reader and the writer both use this path, so they always agree on which file holds an
	/// assembly's data.
	/// </summary>
	private static string GetExceptionModelDataFile(string assemblyPath)
	{
		return CacheLocator.GetCachePath(assemblyPath, "boring", "Precomputed");
	}

	/// <summary>
	/// File layout: assembly path string, a flag for whether a timestamp follows, the timestamp
	/// ticks, the entry count, then each key and flag. InitialiseStoreForAssembly reads the fields
	/// in this same order, so the two must change together.
	/// </summary>
	private void WriteStoreForAssembly(string assemblyPath)
    {
        lock (locker)
        {
            System.Collections.Generic.Dictionary<string, bool> storeForAssembly;
            if (!assemblyStore.TryGetValue(assemblyPath, out storeForAssembly))
            {
                // Nothing is loaded for this assembly, so there is nothing to save and no file is
                // touched.
                return;
            }
            string filePath = GetExceptionModelDataFile(assemblyPath);
            if (filePath == null)
            {
                return;
            }
            System.IO.FileInfo assemblyInfo = null;
            string assemblyStoreFile;
            if (storeFiles.TryGetValue(assemblyPath, out assemblyStoreFile))
            {
                // If the source file's information cannot be read, the data is written without a
                // timestamp, and the reader will then accept it whatever the source file's current
                // time.
                try
                {
                    assemblyInfo = new System.IO.FileInfo(assemblyStoreFile);
                }
                catch (System.IO.IOException)
				{
					assemblyInfo = null;
				}
                catch (System.UnauthorizedAccessException)
				{
					assemblyInfo = null;
				}
            }

            // FileMode.Create truncates an existing file. Exceptions raised while opening or
            // writing are not caught here and reach FlushDirty.
            using (System.IO.Stream outputStream = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(outputStream, System.Text.Encoding.UTF8))
			{
				writer.Write(assemblyPath);
				writer.Write(assemblyInfo != null);
				if (assemblyInfo != null)
				{
					writer.Write(assemblyInfo.LastWriteTime.Ticks);
				}
				// The count is written before the pairs so the reader knows how many key and flag
				// pairs follow.
				writer.Write(storeForAssembly.Count);
				foreach (System.Collections.Generic.KeyValuePair<string, bool> entry in storeForAssembly)
				{
					writer.Write(entry.Key);
					writer.Write(entry.Value);
				}
			}
        }
    }

    // NOTE: must call within lock!
    // NOTE: always returns a non-null result.
    private System.Collections.Generic.Dictionary<string, bool> InitialiseStoreForAssembly(string assemblyPath)
    {
        // When the lookup gives no path, File.Exists returns false and the method falls through to
        // an empty store.
        string filePath = GetExceptionModelDataFile(assemblyPath);
        System.Collections.Generic.Dictionary<string, bool> storeForAssembly = null;

        if (System.IO.File.Exists(filePath))
        {
            // Gets the registered source file's information so its write time can be compared with
            // the stamp saved in the data file.
            System.IO.FileInfo assemblyInfo = null;
            string assemblyStoreFile;
            if (storeFiles.TryGetValue(assemblyPath, out assemblyStoreFile))
            {
                try
                {
                    assemblyInfo = new System.IO.FileInfo(assemblyStoreFile);
                }
				catch (System.IO.IOException)
				{
					assemblyInfo = null;
				}
				catch (System.UnauthorizedAccessException)
				{
					assemblyInfo = null;
				}
			}
            
            // The file is opened before the try, so a failure while opening is not caught here and
            // reaches the caller.
            using (System.IO.Stream inputStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				try
				{
					var reader = new System.IO.BinaryReader(inputStream, System.Text.Encoding.UTF8);
					string storedAssemblyPath = reader.ReadString();
					// The flag says whether the ticks value follows; without it storedWriteTime
					// stays null.
					System.Nullable<long> storedWriteTime = reader.ReadBoolean() ? reader.ReadInt64() : (System.Nullable<long>)null;
					// The data is used when either side has no timestamp or both match. For
					// example, a stored stamp that differs from the source file's current write
					// time discards the file, and the assembly starts with an empty store.
					if (!storedWriteTime.HasValue || assemblyInfo == null || storedWriteTime.Value == assemblyInfo.LastWriteTime.Ticks)
					{
						// The data file also has to name the same assembly key; otherwise its
						// contents are ignored.
						if (storedAssemblyPath != null && storedAssemblyPath == assemblyPath)
						{
							int count = reader.ReadInt32();
							System.Collections.Generic.Dictionary<string, bool> readStore = new System.Collections.Generic.Dictionary<string, bool>();
							for (int i = 0; i < count; ++i)
							{
								string key = reader.ReadString();
								// If a key appears twice, the later flag wins.
								readStore[key] = reader.ReadBoolean();
							}
							storeForAssembly = readStore;
						}
					}
				}
				catch (System.IO.IOException)
				{
					storeForAssembly = null;
				}
				catch (System.FormatException)
				{
					storeForAssembly = null;
				}
            }
        }
        // Every failure path ends here, so callers always get a dictionary. The capacity of 1000
        // only presizes it.
        if (storeForAssembly == null)
        {
            storeForAssembly = new System.Collections.Generic.Dictionary<string, bool>(1000);
        }
        return storeForAssembly;
    }

    /// <summary>
    /// Writes every assembly marked dirty. An assembly whose write throws one of the listed
    /// exceptions stays dirty, so the next flush tries it again.
    /// </summary>
    public void FlushDirty()
    {
        lock (locker)
        {
            // A copy is enumerated because the loop sets entries in dirtyAssemblies, and changing
            // a dictionary while enumerating it would throw InvalidOperationException.
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, bool>> dirtyAssemblyCopy = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, bool>>(dirtyAssemblies);
            foreach (System.Collections.Generic.KeyValuePair<string, bool> pair in dirtyAssemblyCopy)
            {
                if (pair.Value == false)
                    continue;
                try
                {
                    WriteStoreForAssembly(pair.Key);
                    dirtyAssemblies[pair.Key] = false;
                }
                catch (System.IO.IOException)
                { }
                // This just means that the store can't be updated
                catch (System.InvalidOperationException)
                { }
                catch (System.UnauthorizedAccessException)
				{ }
				catch (System.AccessViolationException)
				{ }
			}
        }
    }

    /// <summary>
    /// Gives the assembly key: the declaring class's assembly name, or the key of the member this
    /// one derives from, found recursively, or a fixed fallback key when neither exists.
    /// </summary>
    static string StringForWithKey(IMethodReference member)
    {
        IType memberOf = member.MemberOf;
        var @this = memberOf as ZalriLio.Exceptions.Engine.IClass;
        if (@this != null && @this.AssemblyName != null)
        {
            return @this.AssemblyName ?? ".-.";
        }
        IDerivedFrom<IMethodReference> derived = member as IDerivedFrom<IMethodReference>;
        if (derived != null && derived.DerivesFrom != null)
        {
            // Follows the DerivesFrom chain until a member whose declaring class names an assembly
            // is found.
            return StringForWithKey(derived.DerivesFrom);
        }
        return ".-.";
    }

    /// <summary>
    /// Builds the member key: a dot, the symbol token (0 when it is null), and a colon for a token
    /// holder, then the declaring type name, a dot and the member name. For example, a member Run
    /// of type Widget with token 42 gives ".42:Widget.Run", and without a token holder gives
    /// "Widget.Run".
    /// </summary>
    static string BoolStoreKeyForMember(IMethodReference member)
    {
        System.Text.StringBuilder result = new System.Text.StringBuilder(200);
        var tokenHolder = member as ISymbolTokenHolder;
        if (tokenHolder != null)
        {
            result.Append('.');
            result.Append(tokenHolder.SymbolToken != null ? (uint)tokenHolder.SymbolToken : 0u);
            result.Append(':');
        }
        // Members with no declaring type get no key, and the callers then skip them.
        if (member.MemberOf == null)
        {
            return null;
        }
        result.Append(member.MemberOf.Name);
        result.Append('.');
        result.Append(member.Name);
        return result.ToString();
    }

    /// <summary>
    /// Registers the file whose write time stamps this assembly's data. Any store already loaded is
    /// dropped, so the next lookup reads the disk again and checks the stamp against the new file.
    /// </summary>
    public void SetSourcePath(string assemblyPath, string storeFile)
    {
        lock (locker)
        {
            if (assemblyStore.ContainsKey(assemblyPath))
            {
                assemblyStore.Remove(assemblyPath);
            }
            storeFiles[assemblyPath] = storeFile;
        }
    }

    /// <summary>
    /// Marks a member as hit. The assembly is flagged dirty before the key is added, so the next
    /// FlushDirty writes the change.
    /// </summary>
    public void RecordHit(IMethodReference member)
    {
        lock (locker)
        {
            // The assembly key is interned before it is used as a dictionary key; lookups in
            // IsRecorded go through ordinary string equality and find the same entry.
            string assemblyPath = string.Intern(StringForWithKey(member));
            System.Collections.Generic.Dictionary<string, bool> store;
            if (!assemblyStore.TryGetValue(assemblyPath, out store))
            {
                // The first lookup for an assembly loads its file, or starts an empty store, and
                // keeps it for later calls.
                store = assemblyStore[assemblyPath] = InitialiseStoreForAssembly(assemblyPath);
            }

            string memberKey = BoolStoreKeyForMember(member);
            if (memberKey == null)
            {
                // A member without a key is not recorded and the assembly is not marked dirty.
                return;
            }
            dirtyAssemblies[assemblyPath] = true;
            store[memberKey] = true;
        }
    }

    /// <summary>
    /// Reports whether a hit was recorded, loading the assembly's data first if needed. Only the
    /// key's presence counts, not the stored flag, and a member with no key counts as not recorded.
    /// </summary>
    public bool IsRecorded(IMethodReference member)
    {
        lock (locker)
        {
            string assemblyPath = StringForWithKey(member);
            System.Collections.Generic.Dictionary<string, bool> store;
            if (!assemblyStore.TryGetValue(assemblyPath, out store))
            {
                store = assemblyStore[assemblyPath] = InitialiseStoreForAssembly(assemblyPath);
            }

            string memberKey = BoolStoreKeyForMember(member);
            if (memberKey == null)
            {
                return false;
            }
            return store.ContainsKey(memberKey);
        }
    }

    /// <summary>
    /// Forgets only the stores held in memory. Registered source files and dirty flags stay, and
    /// the next lookup for each assembly reads it again from disk.
    /// </summary>
    public void ClearAll()
    {
        lock (locker)
        {
            assemblyStore.Clear();
        }
    }
}

internal sealed partial class ExceptionFlowState : IControlState, ZalriLio.Exceptions.Analysis.IMessageReceiver
{
    #region PrivateVariables
    /// <summary>
    /// The analysis context: it supplies types, methods, options, the current sequence number and
    /// data states, and receives this state's results through CanReturn, CanThrowException and
    /// custom sequences.
    /// </summary>
    readonly IMethodAnalysisContext stateDelegate;
    /// <summary>
    /// Innermost active block on top. Forks share the same stack object until CreateNextCodeBlocks
    /// gives the changing state its own copy.
    /// </summary>
    System.Collections.Generic.Stack<ICodeBlock> activeCodeBlocks;
    /// <summary>
    /// True while activeCodeBlocks may be shared with the state this one was made from, so the
    /// stack must be copied before any push or pop.
    /// </summary>
    bool isMergedState;
    /// <summary>
    /// Data state recorded when a block was left. Once it is set, successors are added as custom
    /// sequences carrying this data state instead of the normal following data state.
    /// </summary>
    IDataFlowState threadExceptionFaultState;
    /// <summary>
    /// Union of every value returned from this state; null until the first return with a value.
    /// </summary>
    IValueSet threadReturnValue;
    /// <summary>
    /// Snapshot of the by-reference parameters' values, taken at the latest return.
    /// </summary>
    private System.Collections.Generic.List<IValueSet> constraintlessReferenceParametersAfterReturn;
    /// <summary>
    /// Exceptions that leave the method. It may be the very list held by the context's active
    /// control state, so forks add to one shared list.
    /// </summary>
    private System.Collections.Generic.List<ExceptionValue> exceptionsThrown;
    #endregion

    /// <summary>
    /// A null context throws at once; a new state starts with an empty block stack.
    /// </summary>
    internal ExceptionFlowState(IMethodAnalysisContext stateDelegate)
    {
        if (stateDelegate == null)
        {
            throw new System.ArgumentNullException("stateDelegate", ZalriLio.Exceptions.Strings.ExceptionMessages.MethodDelegateNull);
        }
        this.stateDelegate = stateDelegate;
        this.activeCodeBlocks = new System.Collections.Generic.Stack<ICodeBlock>();
    }

    /// <summary>
    /// Shares the previous state's block stack and marks it as shared. Return values, exceptions
    /// and the fault data state are not carried over; Fork copies the fault data state itself.
    /// </summary>
    public ExceptionFlowState(ExceptionFlowState previousState)
    {
        stateDelegate = previousState.stateDelegate;
        activeCodeBlocks = previousState.activeCodeBlocks;
        isMergedState = true;
    }

    /// <summary>
    /// A following state with the same stack, shared until either side changes it, and the same
    /// fault data state.
    /// </summary>
    public ExceptionFlowState Fork()
    {
        return new ExceptionFlowState(this) { threadExceptionFaultState = threadExceptionFaultState };
    }

    public IControlState CreateFollowingState()
    {
        return Fork();
    }

    #region Directions
    /// <summary>
    /// Without a recorded fault data state, the successors are handed to the context as ordinary
    /// successors; otherwise each one gets a custom sequence that uses that data state.
    /// </summary>
    public void AddFollowingSequenceNumbers(System.Collections.Generic.IEnumerable<int> followingSequenceNumbers)
    {
        if (threadExceptionFaultState == null)
        {
            stateDelegate.SetFollowingSequenceNumbers(this, followingSequenceNumbers);
            return;
        }
        foreach (int follower in followingSequenceNumbers)
        {
            stateDelegate.AddCustomSequence(this, follower, this, threadExceptionFaultState);
        }
    }

    public void AddCustomSequence(int sequenceNumber, IControlState customControlState, IDataFlowState customDataState)
    {
        stateDelegate.AddCustomSequence(this, sequenceNumber, customControlState, customDataState);
    }
    #endregion

    /// <summary>
    /// Adds a returned value to the union. Its Source, References and two constraint keys are
    /// cleared first, so the stored value keeps no link to this method's variables.
    /// </summary>
    public void ReturnValue(IValueSet newReturnValue, IDataFlowState dataState)
    {
        if (newReturnValue != null)
        {
            newReturnValue.Source = null;
            newReturnValue.References = null;
            newReturnValue.SetKeyPresence("ThisPointerKey", ConstraintLocation.None);
            newReturnValue.SetKeyPresence("NullSourceMeansTrue", ConstraintLocation.None);
            if (threadReturnValue == null)
            {
                // The first return makes an object-typed set and stores the value in it; later
                // returns are merged with CombineWith.
                threadReturnValue = new ObjectValueSet(
                    new TypeVariable(Defaults.GetObjectType()));
                threadReturnValue.Store(newReturnValue);
            }
            else
            {
                threadReturnValue.CombineWith(newReturnValue, stateDelegate.TypeProvider);
            }
        }
        System.Collections.Generic.IEnumerable<IVariable> referenceParameters = stateDelegate.ReferenceParameters;
        if (referenceParameters != null)
        {
            // Replaced on every return, so only the values from the latest return are kept. Each
            // value is cloned so later changes to the data state do not reach the snapshot.
            constraintlessReferenceParametersAfterReturn = new System.Collections.Generic.List<IValueSet>();
            foreach (IVariable referenceParameter in referenceParameters)
            {
                constraintlessReferenceParametersAfterReturn.Add(dataState.Load(referenceParameter).Clone());
            }
        }
        stateDelegate.CanReturn(this);
    }

    public IValueSet ReturnValueThrown
    {
        get { return threadReturnValue; }
    }

    public System.Collections.Generic.IList<IValueSet> ParametersThrownWithByRef
    {
        get { return constraintlessReferenceParametersAfterReturn; }
    }

    public System.Collections.Generic.IList<ExceptionValue> ExceptionsThrown
    {
        get { return exceptionsThrown; }
    }

    /// <summary>
    /// Returns false whatever other is, so no two states are ever treated as equivalent.
    /// </summary>
    public bool IsEquivalentTo(ExceptionFlowState other)
    {
        return false;
    }

    /// <summary>
    /// Copy-on-write for a shared stack. Building a Stack from a Stack's enumeration reverses its
    /// order, so it is done twice: [top C, B, A] becomes [top A, B, C] and then [top C, B, A]
    /// again, now a private copy.
    /// </summary>
    void CreateNextCodeBlocks()
    {
        if (isMergedState)
        {
            activeCodeBlocks = new System.Collections.Generic.Stack<ICodeBlock>(new System.Collections.Generic.Stack<ICodeBlock>(activeCodeBlocks));
            isMergedState = false;
        }
    }

    /// <summary>
    /// The copy comes first so that forks still sharing the old stack do not see the pushed block.
    /// </summary>
    public void EnterCodeBlock(ICodeBlock block)
    {
        CreateNextCodeBlocks();
        activeCodeBlocks.Push(block);
    }

    public ICodeBlock CurrentCodeBlock
    {
        get
        {
            return activeCodeBlocks.Count == 0 ? null : activeCodeBlocks.Peek();
        }
    }

    /// <summary>
    /// ToArray lists the blocks top first, so the innermost block comes first.
    /// </summary>
    public ICodeBlock[] ActiveCodeBlocks
    {
        get { return activeCodeBlocks.ToArray(); }
    }

    /// <summary>
    /// Pops the innermost block, or returns null when none is active. A non-null data state is kept
    /// as the fault data state for later successors; a null one leaves the earlier one in place.
    /// </summary>
    public ICodeBlock LeaveCodeBlock(IDataFlowState stateAfterLeaving)
    {
        CreateNextCodeBlocks();
        if (activeCodeBlocks.Count == 0)
        {
            return null;
        }
        if (stateAfterLeaving != null)
        {
            threadExceptionFaultState = stateAfterLeaving;
        }
        return activeCodeBlocks.Pop();
    }

    /// <summary>
    /// Pops blocks until the given block itself has been popped: with [C, B, A] and block B, both C
    /// and B are removed and A is left. It throws if the stack runs out first, then makes the given
    /// data state the active one.
    /// </summary>
    public void LeaveCodeBlock(ICodeBlock block, IDataFlowState stateAfterLeaving)
    {
        CreateNextCodeBlocks();
        if (activeCodeBlocks.Count == 0)
        {
            throw new ZalriLio.Exceptions.AlgorithmNotUnderstoodException(ZalriLio.Exceptions.Strings.ExceptionMessages.ControlStateEmptyLeaveCodeBlock);
        }

        ICodeBlock activeItem = activeCodeBlocks.Pop();
        while (!activeItem.Equals(block))
        {
            if (activeCodeBlocks.Count == 0)
            {
                throw new ZalriLio.Exceptions.AlgorithmNotUnderstoodException(ZalriLio.Exceptions.Strings.ExceptionMessages.ControlStateNoCurrentCodeBlock);
            }
            activeItem = activeCodeBlocks.Pop();
        }
        if (stateAfterLeaving != null)
        {
            stateDelegate.SetActiveDataState(stateAfterLeaving);
        }
    }

    /// <summary>
    /// Walks the blocks from innermost outwards, using only those whose range from entry up to, but
    /// not including, the final sequence number holds the current sequence number. The caught
    /// values are taken off a clone of the exception value; once a block handles all that is left,
    /// it reports nothing unhandled and sets unhandledValues to null.
    /// </summary>
    public System.Collections.Generic.IEnumerable<BlockValuePair> CodeBlocksForException(
        IValueSet exceptionValue,
        out bool mightBeUnhandled,
        out IValueSet unhandledValues)
    {
        ITypeProvider typeProvider = stateDelegate.TypeProvider;
        System.Collections.Generic.List<BlockValuePair> blocks = null;
        unhandledValues = exceptionValue.Clone();
        int sequenceNumber = stateDelegate.CurrentSequenceNumber;

        foreach (ICodeBlock activeCodeBlock in activeCodeBlocks)
        {
            if (activeCodeBlock.EntrySequenceNumber <= sequenceNumber &&
                activeCodeBlock.FinalSequenceNumber > sequenceNumber)
            {
                bool filtersFinalBlock;
                System.Collections.Generic.List<BlockValuePair> newBlocks = HandledExceptionsForCatchBlocks(
                    unhandledValues,
                    activeCodeBlock.CatchBlocks,
                    typeProvider,
                    out filtersFinalBlock);

                // Returns null when no catch block takes any value, and callers allow for that.
                if (newBlocks != null)
                {
                    if (blocks == null)
                    {
                        blocks = newBlocks;
                    }
                    else
                    {
                        blocks.AddRange(newBlocks);
                    }
                }

                // For example, a thrown value of one type met by a catch of its base type leaves
                // nothing unhandled, so the blocks further out are not examined.
                if (filtersFinalBlock == false)
                {
                    mightBeUnhandled = false;
                    unhandledValues = null;
                    return blocks;
                }
            }
        }
        mightBeUnhandled = true;
        return blocks;
    }

    /// <summary>
    /// Sends an exception into one catch block: through its filter first if it has one, then
    /// through every finally block between the current point and the try block that owns the catch.
    /// It returns the filter's control state when a filter was entered, otherwise this state.
    /// </summary>
    public IControlState BranchToActiveExceptionBlock(ICodeBlock catchBlock, IDataFlowState dataState, IValueSet exception)
    {
        var theCatchBlock = catchBlock as IExceptionBlock;

        // The data state has to be an AnalysisState, because the filter's state is built from it.
        AnalysisState markedFaultState = (AnalysisState)dataState;
        exception = exception.Clone();

        IControlState beginningOfFilterOrHandlerEdge = this;
        IControlState currentEdge = this;

        if (theCatchBlock != null && theCatchBlock.FilterBlock != null)
        {
            // Need to jump to the filter block.
            AnalysisState filterState = new AnalysisState(markedFaultState);
            // The exception becomes the only value of both the unspecified and the reference
            // variables in the filter's data state.
            filterState.Empty(UnspecifiedVariable.GetInstance());
            filterState.Store(UnspecifiedVariable.GetInstance(), exception);

            filterState.Empty(ReferenceVariable.GetInstance());
            filterState.Store(ReferenceVariable.GetInstance(), exception);

            IControlState filterControlState = currentEdge.CreateFollowingState();
            filterControlState.EnterCodeBlock(theCatchBlock.FilterBlock);
            beginningOfFilterOrHandlerEdge = filterControlState;

            // The filter block is scheduled from its entry point with its own control state and
            // data state.
            currentEdge.AddCustomSequence(theCatchBlock.FilterBlock.EntrySequenceNumber,
                filterControlState, filterState);
        }
        
        // If the catch block belongs to a try block, we need to make sure we visit all
        // finally blocks for all blocks we have to go through from here to there.

        ExitRouter output = new ExitRouter(this,
            markedFaultState,
            stateDelegate.CurrentSequenceNumber);
        output.TryBlockCatchPassActiveControlState(currentEdge.CreateFollowingState());
        // Steps outward until the router's current block is the catch block's owner, passing
        // through each block's finally when it has one.
        while (output.TryBlockCatchPassControlState != catchBlock.Owner)
        {
            output.TryBlockCatchPassStep(
                stateDelegate.CurrentSequenceNumber,
                output.TryBlockCatchPassControlState.FinallyBlock != null);
        }
        currentEdge = output.TryBlockCatchPassEdge;

        IDataFlowState nextDataState = output.TryBlockCatchPassDataState.CreateFollowingState();
        // In the catch's data state the exception sits in the reference variable and the
        // unspecified variable is emptied.
        nextDataState.Empty(UnspecifiedVariable.GetInstance());
        nextDataState.Store(ReferenceVariable.GetInstance(), exception);
        
        ExceptionFlowState stateForCatch = Fork();
        stateForCatch.isMergedState = false;
        // The catch state takes the block stack the router saved, then pops the owning try block,
        // recording the data state, before entering the catch block.
        stateForCatch.activeCodeBlocks = output.TryBlockCatchPassSavedCodeBlocks();
        stateForCatch.LeaveCodeBlock(nextDataState);
        stateForCatch.EnterCodeBlock(catchBlock);

        catchBlock.ModelDataFlowOnEntry(nextDataState);

        // The catch block is scheduled from the edge the router ended on, so it runs after the
        // finally blocks passed on the way.
        currentEdge.AddCustomSequence(catchBlock.EntrySequenceNumber, stateForCatch, nextDataState);

        output.TryBlockCatchPassFinish();
        
        // this is the furthest back we can branch to -- where the handle or filter block is pushed
        return beginningOfFilterOrHandlerEdge;
    }

    /// <summary>
    /// The work runs on a fork, so this state's block stack is left as it was.
    /// </summary>
    public void ThrowExceptions(System.Collections.Generic.IEnumerable<ExceptionValue> exceptions, bool unhandled)
    {
        Fork().InternalThrowExceptions(exceptions, unhandled);
    }

    /// <summary>
    /// With no active block the exceptions leave the method directly. Otherwise they are grouped,
    /// matched to catch blocks, and whatever no catch handles is passed through finally or fault
    /// blocks or recorded as thrown.
    /// </summary>
    void InternalThrowExceptions(System.Collections.Generic.IEnumerable<ExceptionValue> exceptions, bool unhandled)
    {
        // Normally the "CodeBlocksForException" function is used to work out how the code will react
        // to an exception, by working out which code blocks will catch the exception.
        if (CurrentCodeBlock == null)
        {
            System.Collections.Generic.List<ExceptionValue> exceptionList =
                new System.Collections.Generic.List<ExceptionValue>(exceptions);
            if (exceptionList.Count == 0)
            {
                return;
            }

            // A fork writes into the active control state's list, creating it there if needed, so
            // every exception leaving the method ends up in one list.
            if (stateDelegate.ActiveControlState != this)
            {
                exceptionsThrown = stateDelegate.ActiveControlState.exceptionsThrown;
                if (exceptionsThrown == null)
                {
                    exceptionsThrown =
                        stateDelegate.ActiveControlState.exceptionsThrown =
                        new System.Collections.Generic.List<ExceptionValue>();
                }
            }
            else if (exceptionsThrown == null)
            {
                exceptionsThrown = new System.Collections.Generic.List<ExceptionValue>();
            }

            if (exceptionList.Count == 1)
            {
                // the common case that exactly one exception is thrown in each state
                exceptionsThrown.Add(exceptionList[0]);
                stateDelegate.CanThrowException(this);
                return;
            }
            else
            {
                // combine the known exception types
                IValueSet value = null;
                // Exceptions of known types are merged and the others are kept separate. For
                // example, with A known, B unknown and C known, B is added alone and one combined
                // value built from A and C, which lists both, is added. The decrement after
                // RemoveAt keeps the next element from being skipped.
                for (int i = 0; i < exceptionList.Count; ++i)
                {
                    IValueSet exceptionValue = exceptionList[i].ThrownValues;
                    if (exceptionValue.FiniteTypes)
                    {
                        if (value == null)
                        {
                            value = exceptionValue.Clone();
                        }
                        else
                        {
                            value.CombineWith(exceptionValue, stateDelegate.TypeProvider);
                        }
                    }
                    else
                    {
                        // if type unknown, leave it
                        exceptionsThrown.Add(exceptionList[i]);
                        exceptionList.RemoveAt(i);
                        --i;
                    }
                }
                if (value != null)
                {
                    ExceptionValue combinedExceptionThrow =
                        new ExceptionValue(stateDelegate.MethodSignature, value, exceptionList);
                    exceptionsThrown.Add(combinedExceptionThrow);
                }
                
                stateDelegate.CanThrowException(this);
            }
            return;
        }
        else
        {
            // Exceptions with equal ThrownValues, as the dictionary compares them, share a group
            // and are matched to catch blocks once.
            System.Collections.Generic.Dictionary<IValueSet, System.Collections.Generic.List<ExceptionValue>> groupedException =
                new System.Collections.Generic.Dictionary<IValueSet, System.Collections.Generic.List<ExceptionValue>>();
            bool exceptionListWasEmpty = true;
            foreach (ExceptionValue exceptionThrow in exceptions)
            {
                exceptionListWasEmpty = false;
                System.Collections.Generic.List<ExceptionValue> exceptionsForValue;
                if (!groupedException.TryGetValue(exceptionThrow.ThrownValues, out exceptionsForValue))
                {
                    exceptionsForValue = groupedException[exceptionThrow.ThrownValues] =
                        new System.Collections.Generic.List<ExceptionValue>();
                }
                exceptionsForValue.Add(exceptionThrow);
            }
            if (exceptionListWasEmpty)
            {
                return;
            }

            // First, group the exceptions by the entry of the blocks that might catch them.
            System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<CatchBlockHolder>> exceptionsByBeginningBlock =
                new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<CatchBlockHolder>>();

            System.Collections.Generic.List<ExceptionValue> catchAll =
                new System.Collections.Generic.List<ExceptionValue>();

            if (!unhandled)
            {
                // The catch blocks for each group are filed by their entry sequence number, so
                // values reaching the same block from different groups share one branch.
                foreach (IValueSet exceptionValue in groupedException.Keys)
                {
                    bool mightBeUnhandled;
                    IValueSet unhandledValue;

                    foreach (BlockValuePair activeBlock in
                        CodeBlocksForException(exceptionValue, out mightBeUnhandled, out unhandledValue) ??
                        new System.Collections.Generic.List<BlockValuePair>())
                    {
                        int blockEntry = activeBlock.codeBlock.EntrySequenceNumber;
                        System.Collections.Generic.List<CatchBlockHolder> exceptionsForBlock;
                        if (!exceptionsByBeginningBlock.TryGetValue(blockEntry, out exceptionsForBlock))
                        {
                            exceptionsForBlock = exceptionsByBeginningBlock[blockEntry] =
                                new System.Collections.Generic.List<CatchBlockHolder>();
                        }

                        exceptionsForBlock.Add(new CatchBlockHolder(activeBlock));
                    }

                    if (mightBeUnhandled)
                    {
                        foreach (ExceptionValue exceptionThrow in groupedException[exceptionValue])
                        {
                            ExceptionValue unhandledException = exceptionThrow;
                            // When catch blocks took part of the value, the exception is rebuilt
                            // with only the remaining part.
                            if (unhandledValue != exceptionValue)
                            {
                                unhandledException = new ExceptionValue(exceptionThrow, unhandledValue);
                            }
                            catchAll.Add(unhandledException);
                        }
                    }
                }
            }
            else
            {
                // Exceptions already marked unhandled skip the catch lookup and all go to the
                // finally or fault step.
                catchAll.AddRange(exceptions);
            }

            IControlState currentEdge = Fork();
            // Each branch starts from the data state before the current instruction, so the catch
            // sees the state from before the throw.
            IDataFlowState dataAfterEntry = stateDelegate.DataStateBefore.CreateFollowingState();

            // Second, do the filters of all catch blocks (because a filter can return false)
            bool rethrownByEveryBranch = exceptionsByBeginningBlock.Count > 0;
            foreach (System.Collections.Generic.List<CatchBlockHolder> dataList in
                exceptionsByBeginningBlock.Values)
            {
                IValueSet variableValue = dataList[0].Handler.exceptionValue;
                // Make an initial exception value big enough to hold every exception
                // type we're interested in.
                if (dataList.Count > 1)
                {
                    // The first value is cloned before the union, so the branch's own value is not
                    // changed.
                    variableValue = variableValue.Clone();
                    for (int i = 1; i < dataList.Count; ++i)
                    {
                        variableValue.CombineWith(dataList[i].Handler.exceptionValue, stateDelegate.TypeProvider);
                    }
                }

                dataAfterEntry.Empty(UnspecifiedVariable.GetInstance());
                IControlState filteredState = currentEdge.BranchToActiveExceptionBlock(dataList[0].Handler.codeBlock, dataAfterEntry, variableValue);
                // A different returned state means a filter was entered. The values no catch took
                // are then rethrown as unhandled from that point, after the filter.
                if (filteredState != currentEdge && catchAll.Count > 0)
                {
                    // Leaves catchall with the values that will continue on to the next filters.
                    currentEdge.ThrowExceptions(catchAll, true);
                }
                else
                {
                    rethrownByEveryBranch = false;
                }
                // The next branch gets a fresh fork and data state, so the branches do not share
                // changes.
                currentEdge = Fork();
                dataAfterEntry = stateDelegate.DataStateBefore.CreateFollowingState();
            }

            // Every branch ran through a filter that rethrows the remaining exceptions, so nothing
            // is left to handle here.
            if (rethrownByEveryBranch)
            {
                return;
            }

            // unhandled values
            if (catchAll.Count > 0)
            {
                if (activeCodeBlocks.Count > 0)
                {
                    ICodeBlock finallyBlock = null;
                    ICodeBlock faultBlock = null;
                    // The innermost block with a fault block is chosen first, else one with a
                    // finally block, else a filtered try block; the search stops at the first
                    // match.
                    foreach (ICodeBlock searchBlock in activeCodeBlocks)
                    {
                        IExceptionBlock searchTryBlock = searchBlock as IExceptionBlock;
                        if (searchBlock.FaultBlock != null)
                        {
                            finallyBlock = searchBlock;
                            faultBlock = searchBlock.FaultBlock;
                            break;
                        }
                        else if (searchBlock.FinallyBlock != null)
                        {
                            finallyBlock = searchBlock;
                            faultBlock = searchBlock.FinallyBlock;
                            break;
                        }
                        else if (searchTryBlock != null && searchTryBlock.FilterBlock != null)
                        {
                            finallyBlock = searchTryBlock;
                            faultBlock = searchTryBlock;
                            break;
                        }
                    }
                    // final values
                    if (finallyBlock != null)
                    {
                        // The key names the exit path for this set of exceptions. For example,
                        // exceptions thrown at points 7 and 15 give "unhandled-7-15", and a
                        // missing throw point gives -1.
                        System.Text.StringBuilder stateKeyForUnhandledValues =
                            new System.Text.StringBuilder("unhandled");
                        foreach (ExceptionValue catchAllValue in catchAll)
                        {
                            stateKeyForUnhandledValues.Append("-");
                            stateKeyForUnhandledValues.Append(catchAllValue.ThrownBy == null ? -1 : catchAllValue.ThrownBy.SequenceNumber);
                        }
                        string stateKeyString = stateKeyForUnhandledValues.ToString();

                        ExitRouter output = new ExitRouter(this,
                            dataAfterEntry.CreateFollowingState(),
                            stateDelegate.CurrentSequenceNumber);

                        // throw catch all out now
                        while (output.TryBlockCatchPassControlState != null)
                        {
                            ICodeBlock currentBlock = output.TryBlockCatchPassControlState;
                            // The router passes outward through each block's finally until it has
                            // handled the chosen block.
                            output.TryBlockCatchPassStep(stateKeyString, currentBlock.FinallyBlock != null);
                            if (currentBlock == finallyBlock)
                            {
                                break;
                            }
                        }

                        // The remaining exceptions are rethrown as unhandled from the chosen
                        // block's exit state for this key, so they continue outward after it.
                        faultBlock.GetControlStateAfterExit(stateKeyString).ThrowExceptions(catchAll, true);
                        output.TryBlockCatchPassFinish();
                        return;
                    }
                }
                // This concludes handling exceptions in try blocks, other exceptions are thrown outwards from the analysis.
                if (stateDelegate.ActiveControlState != this)
                {
                    exceptionsThrown = stateDelegate.ActiveControlState.exceptionsThrown;
                    if (exceptionsThrown == null)
                    {
                        exceptionsThrown =
                            stateDelegate.ActiveControlState.exceptionsThrown =
                            new System.Collections.Generic.List<ExceptionValue>();
                    }
                }
                else if (exceptionsThrown == null)
                {
                    exceptionsThrown = new System.Collections.Generic.List<ExceptionValue>();
                }

                foreach (ExceptionValue exceptionThrow in catchAll)
                {
                    exceptionsThrown.Add(exceptionThrow);
                }
                stateDelegate.CanThrowException(this);
            }
        }
    }

    /// <summary>
    /// Fills in a missing method or throw point from the context's current method and code point,
    /// then handles the throw on a fork.
    /// </summary>
    public void ThrowException(ExceptionValue exception, bool unhandled)
    {
        if (exception.GetMethod() == null || exception.ThrownBy == null)
        {
            exception = new ExceptionValue(exception,
                exception.GetMethod() ?? stateDelegate.MethodSignature,
                exception.ThrownBy ?? stateDelegate.CurrentCodePoint);
        }
        Fork().InternalThrow(exception, unhandled);
    }

    /// <summary>
    /// The single-exception version of InternalThrowExceptions. Each catch branch starts from the
    /// state the previous branch returned, so once a filter is entered, the later catch blocks and
    /// the remainder follow on from that filter.
    /// </summary>
    void InternalThrow(ExceptionValue exception, bool unhandled)
    {
        // Normally the "CodeBlocksForException" function is used to work out how the code will react
        // to an exception, by working out which code blocks will catch the exception.
        bool mightBeUnhandled = true;
        // Stays the thrown value itself when the exception is already unhandled, so no narrowed
        // copy is made below.
        IValueSet unhandledValues = exception.ThrownValues;

        IControlState currentEdge = this;
        IDataFlowState dataAfterEntry = stateDelegate.DataStateBefore.CreateFollowingState();

        if (!unhandled)
        {
            // The exception is stored in the exception variable before branching, so every catch
            // data state built from it holds the value.
            dataAfterEntry.Store(ValueKeys.ExceptionVariable(), exception.ThrownValues);

            System.Collections.Generic.IEnumerable<BlockValuePair> blocks =
                CodeBlocksForException(exception.ThrownValues, out mightBeUnhandled, out unhandledValues);
            if (blocks != null)
            {
                foreach (BlockValuePair activeBlock in blocks)
                {
                    dataAfterEntry.Empty(UnspecifiedVariable.GetInstance());
                    currentEdge = currentEdge.BranchToActiveExceptionBlock(
                        activeBlock.codeBlock, dataAfterEntry, activeBlock.exceptionValue);
                    dataAfterEntry = stateDelegate.DataStateBefore.CreateFollowingState();
                }
            }
        }
        if (mightBeUnhandled)
        {
            ExceptionValue unhandledException = exception;
            if (unhandledValues != exception.ThrownValues)
            {
                unhandledException = new ExceptionValue(exception, unhandledValues);
            }
            // A filter was entered, so the remainder is rethrown as unhandled from that filter's
            // state.
            if (currentEdge != this)
            {
                currentEdge.ThrowException(unhandledException, true);
                return;
            }
            else
            {
                // Unhandled exceptions, first, we must transfer them to the finally/fault blocks.
                if (activeCodeBlocks.Count > 0)
                {
                    ICodeBlock finallyBlock = null;
                    ICodeBlock faultBlock = null;
                    foreach (ICodeBlock searchBlock in activeCodeBlocks)
                    {
                        IExceptionBlock searchTryBlock = searchBlock as IExceptionBlock;
                        if (searchBlock.FaultBlock != null)
                        {
                            finallyBlock = searchBlock;
                            faultBlock = searchBlock.FaultBlock;
                            break;
                        }
                        else if (searchBlock.FinallyBlock != null)
                        {
                            finallyBlock = searchBlock;
                            faultBlock = searchBlock.FinallyBlock;
                            break;
                        }
                        else if (searchTryBlock != null && searchTryBlock.FilterBlock != null)
                        {
                            finallyBlock = searchTryBlock;
                            faultBlock = searchTryBlock;
                            break;
                        }
                    }
                    // final values
                    if (finallyBlock != null)
                    {
                        // A single throw point gives a key such as "unhandled-7".
                        string stateKeyString = "unhandled-" + unhandledException.ThrownBy.SequenceNumber;
                        
                        ExitRouter output = new ExitRouter(this,
                            dataAfterEntry.CreateFollowingState(),
                            stateDelegate.CurrentSequenceNumber);

                        // throw catch all out now
                        while (output.TryBlockCatchPassControlState != null)
                        {
                            ICodeBlock currentBlock = output.TryBlockCatchPassControlState;
                            output.TryBlockCatchPassStep(stateKeyString, currentBlock.FinallyBlock != null);
                            if (currentBlock == finallyBlock)
                            {
                                break;
                            }
                        }

                        faultBlock.GetControlStateAfterExit(stateKeyString).ThrowException(unhandledException, true);
                        output.TryBlockCatchPassFinish();
                        return;
                    }
                }
                // This concludes handling exceptions in try blocks, other exceptions are thrown outwards from the analysis.
                if (stateDelegate.ActiveControlState != this)
                {
                    exceptionsThrown = stateDelegate.ActiveControlState.exceptionsThrown;
                    if (exceptionsThrown == null)
                    {
                        exceptionsThrown =
                            stateDelegate.ActiveControlState.exceptionsThrown =
                            new System.Collections.Generic.List<ExceptionValue>();
                    }
                }
                else if (exceptionsThrown == null)
                {
                    exceptionsThrown = new System.Collections.Generic.List<ExceptionValue>();
                }
                exceptionsThrown.Add(unhandledException);
                stateDelegate.CanThrowException(this);
            }
        }
    }

    #region IMessageReceiver Members

    /// <summary>
    /// Options come straight from the analysis context.
    /// </summary>
    public ZalriLio.Exceptions.Engine.IOptions Options
    {
		get { return stateDelegate.Options; }
    }

    /// <summary>
    /// Warnings and errors are passed to the context whenever one is set.
    /// </summary>
    public void AddWarning(ZalriLio.Exceptions.Analysis.EngineWarning warning, params object[] information)
    {
        if (stateDelegate != null)
        {
            stateDelegate.AddWarning(warning, information);
        }
    }

    public void AddError(ZalriLio.Exceptions.Analysis.EngineError error, params object[] information)
    {
        if (stateDelegate != null)
        {
            stateDelegate.AddError(error, information);
        }
    }

    #endregion

    /// <summary>
    /// Wraps one catch block and the values it takes, for the lists that group branches by block
    /// entry.
    /// </summary>
    private sealed class CatchBlockHolder
    {
        public readonly BlockValuePair Handler;

        public CatchBlockHolder(BlockValuePair catchBlock)
        {
            Handler = catchBlock;
        }
    }
}
