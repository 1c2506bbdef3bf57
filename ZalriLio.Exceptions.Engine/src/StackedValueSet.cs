/*
 * Tracks the value of one variable as a stack of ObjectValueSet frames, one per nested call. Store
 * pushes a new frame for the variable and Load pops it, so the two must be paired across a call.
 * Almost every IValueSet member forwards to the top frame. With an empty stack, some getters
 * return defaults taken from the variable, while setters and key queries throw
 * InvalidOperationException. CombineWith merges two stacks frame by frame and needs them to be the
 * same depth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Strings;

/// <summary>
/// A <see cref="IValueSet"/> that maintains a call stack.
/// </summary>
internal class StackedValueSet : IValueSet, ICopyable<IValueSet>
{
	#region Construction
	/// <summary>
	/// Fixed for the life of the set; every frame pushed by Store is built around it, and
	/// empty-stack reads of BaseType and Interfaces fall back to its declared base type.
	/// </summary>
	readonly IVariable variable;
	/// <summary>
	/// The top frame is the innermost call. Not readonly because CombineWith swaps in a rebuilt
	/// stack instead of changing frames in place.
	/// </summary>
	Stack<ObjectValueSet> CallStack;

	public StackedValueSet (IVariable variable)
	{
		if (variable == null) {
			throw new ArgumentNullException ("variable", ExceptionMessages.CouldntCreateCallStackValueSetWithoutKnowingVariable);
		}
		this.variable = variable;
		CallStack = new Stack<ObjectValueSet> ();
	}

	public IVariable RootSource {
		get {
			return variable;
		}
	}
	#endregion

	#region Interesting complicated logic
	/// <summary>
	/// Returns true only when at least one frame changed; a non-stack argument merges into the top
	/// frame alone.
	/// </summary>
	public bool CombineWith (IValueSet valueSet, ITypeProvider typeProvider)
	{
		var combinee = valueSet as StackedValueSet;

		/// If we're not being asked to combine with another stack...
		if (combinee == null) {
			/// If we haven't stored anything yet, we don't have anything to combine with.
			if (CallStack.Count <= 0) {
				throw new InvalidOperationException (ExceptionMessages.CallStackShouldNotBeEmptyDuringOperation);
			}
			/// Defer to the top ObjectValueSet on the stack so it can decide how combining should work.
			return CallStack.Peek ().CombineWith (valueSet, typeProvider);
		}

		/// Redundant combining does nothing. To determine this, we cheat a bit...
		if (valueSet == this) {
			return false;
		}

		/// Combining two differently-sized stacks doesn't make sense.
		if (combinee.CallStack.Count != CallStack.Count) {
			throw new AlgorithmTooComplexException (ExceptionMessages.CalculatedCallStacksMuchLargerThanExpected);
		}

		/// Combine each <see cref="ObjectValueSet"/> on our call stack with the corresponding one on the other.
		bool keyPresenceChanged = false;

		// Stack.ToArray lists frames top first, the same order in which foreach walks
		// combinee.CallStack, so index i pairs the two frames at equal distance from the top.
		var mineAsArray = CallStack.ToArray ();
		var accumulator = new Stack<ObjectValueSet> ();
		int i = 0;

		foreach (var value in combinee.CallStack) {
			// Each frame is cloned before merging, so when nothing changes the clones are dropped
			// and this stack keeps its original frame objects untouched.
			var mine = mineAsArray [i].Clone ();
			if (mine.CombineWith (value, typeProvider)) {
				keyPresenceChanged = true;
			}
			mineAsArray [i] = mine;
			i++;
		}

		/// If nothing changed, return false.
		if (!keyPresenceChanged) {
			return false;
		}

		/// Otherwise, rebuild the stack and return the result.
		i = mineAsArray.Length - 1;
		// The pushes run from the bottom frame up so the original order comes back; for [A, B]
		// with A on top, B is pushed first and then A.
		for (; i >= 0; i--) {
			accumulator.Push (mineAsArray [i]);
		}

		// Because the whole stack is replaced, a frame obtained earlier through Peek is no longer
		// part of this set after a changing combine.
		CallStack = accumulator;
		return keyPresenceChanged;
	}
	#endregion

	#region Interface Methods

	#region Simple wrappers around operations to exchange state with method calls
	public void Store (IValueSet valueSet)
	{
		// The new frame takes this set's variable, not the stored set's; only a known source from
		// the stored value is copied over afterwards.
		var stored = new ObjectValueSet (variable);
		stored.Store (valueSet);

		/// Only a known source replaces the stored value set's own source.
		var source = valueSet.Source;
		if (source != UnspecifiedVariable.GetInstance () && source != null) {
			stored.Source = source;
		}

		CallStack.Push (stored);
	}

	public void Empty ()
	{
		CallStack.Clear ();
	}

	/// <summary>
	/// Unlike Load, this does not wrap the error: an empty stack surfaces Stack's own
	/// InvalidOperationException.
	/// </summary>
	public IValueSet Peek ()
	{
		return CallStack.Peek ();
	}

	public IValueSet Load ()
	{
		try {
			// Popping an empty Stack throws InvalidOperationException, which is rethrown as
			// AlgorithmNotUnderstoodException with the original kept as the inner exception.
			return CallStack.Pop ();
		} catch (InvalidOperationException e) {
			throw new AlgorithmNotUnderstoodException (ExceptionMessages.NeverPushedID, e);
		}
	}

	public IType BaseType {
		get {
			// Reads fall back to the variable's declared type when no frame exists, while the
			// setter below throws, since there is no frame to change.
			if (CallStack.Count <= 0) {
				return variable.BaseType;
			}
			return CallStack.Peek().BaseType;
		}
		set {
			if (CallStack.Count <= 0) {
				throw new InvalidOperationException (ExceptionMessages.NoCallStackToModify);
			}
			CallStack.Peek ().BaseType = value;
		}
	}

	public IEnumerable<IType> Interfaces {
		get {
			if (CallStack.Count <= 0) {
				return variable.BaseType.Interfaces;
			}
			return CallStack.Peek ().Interfaces;
		}
		set {
			if (CallStack.Count <= 0) {
				throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenModifyingInterfaces);
			}
			CallStack.Peek ().Interfaces = value;
		}
	}

	public void AddInterfacesFrom (IType type)
	{
		if (CallStack.Count <= 0) {
			throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenModifyingInterfaces);
		}
		CallStack.Peek ().AddInterfacesFrom (type);
	}

	public IValueSet PossibleValuesOfType (IType type, ITypeProvider provider, bool exclude)
	{
		if (CallStack.Count <= 0) {
			throw new InvalidOperationException(ExceptionMessages.NoCallStackWhenFilteringByType);
		}
		return CallStack.Peek ().PossibleValuesOfType (type, provider, exclude);
	}

	public void ExcludeType (IType type, ITypeProvider provider)
	{
		if (CallStack.Count <= 0) {
			throw new InvalidOperationException (ExceptionMessages.CalculatedCallStackUnexpectedlySmall);
		}
		CallStack.Peek ().ExcludeType (type, provider);
	}

	public bool MightBeSubclass {
		get {
			if (CallStack.Count <= 0) {
				// With no frame, the set reports that it cannot be a subclass.
				return false;
			}
			return CallStack.Peek ().MightBeSubclass;
		}
	}

	public NullabilityState Nullability {
		get {
			if (CallStack.Count <= 0) {
				// With no frame, nothing is known about the value, so it is treated as possibly
				// null.
				return NullabilityState.MightBeNull;
			}
			return CallStack.Peek ().Nullability;
		}
		set {
			if (CallStack.Count <= 0) {
				throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenSettingNullability);
			}
			CallStack.Peek ().Nullability = value;
		}
	}
	#endregion

	public IValueSet Clone ()
	{
		var result = new StackedValueSet (variable);

		var stack = CallStack.ToArray ();
		// This uses the same bottom-up push as CombineWith, so the clone has the same depth and
		// order, and each position holds that frame's own Clone.
		for (int i = stack.Length - 1; i >= 0; i--) {
			result.CallStack.Push (stack [i].Clone ());
		}

		return result;
	}

	public IEnumerable<IType> GetPossibleTypes (ITypeProvider typeProvider)
	{
		if (CallStack.Count <= 0) {
			return new IType[] { };
		} else {
			return CallStack.Peek ().GetPossibleTypes (typeProvider);
		}
	}

	public bool FiniteTypes {
		get {
			if (CallStack.Count <= 0) {
				// An empty stack counts as a finite set with no types, which matches the empty
				// array GetPossibleTypes returns.
				return true;
			}
			return CallStack.Peek ().FiniteTypes;
		}
		set {
			if (CallStack.Count <= 0) {
				throw new InvalidOperationException (ExceptionMessages.NoCallStackToModify);
			}
			CallStack.Peek ().FiniteTypes = value;
		}
	}

	public void SetKeyPresence (object key, Presence isPresent)
	{
		if (CallStack.Count <= 0) {
			throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenSettingKeyPresence);
		}
		CallStack.Peek ().SetKeyPresence (key, isPresent);
	}

	public void ShrinkKeys ()
	{
		if (CallStack.Count <= 0) {
			throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenShrinkingKeys);
		}
		CallStack.Peek ().ShrinkKeys ();
	}

	public Presence KeyPresence (object key)
	{
		if (CallStack.Count <= 0) {
			throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenAskingAboutKeyPresences);
		}
		return CallStack.Peek ().KeyPresence (key);
	}

	public void ClearKeys ()
	{
		if (CallStack.Count <= 0) {
			throw new InvalidOperationException (ExceptionMessages.NoCallStackToModify);
		}
		CallStack.Peek ().ClearKeys ();
	}

	public IDictionary<object, Presence> KeysPresent {
		get {
			if (CallStack.Count <= 0) {
				throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenAskingAboutKeyPresences);
			}
			return CallStack.Peek ().KeysPresent;
		}
	}

	public IEnumerable<IVariable> References {
		get {
			if (CallStack.Count <= 0) {
				throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenGettingReferences);
			} else {
				return CallStack.Peek ().References;
			}
		}
		set {
			if (CallStack.Count <= 0) {
				throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenSettingReferences);
			}
			CallStack.Peek ().References = value;
		}
	}

	public IVariable Source {
		get {
			if (CallStack.Count <= 0) {
				throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenAccessingSource);
			}
			return CallStack.Peek ().Source;
		}
		set {
			if (CallStack.Count <= 0) {
				throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenAccessingSource);
			}
			CallStack.Peek ().Source = value;
		}
	}

	public IValueSet SourceValueSet {
		get {
			if (CallStack.Count <= 0) {
				throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenAccessingSourceValueSet);
			}
			return CallStack.Peek ().SourceValueSet;
		}
		set {
			if (CallStack.Count <= 0) {
				throw new InvalidOperationException (ExceptionMessages.NoCallStackWhenAccessingSourceValueSet);
			}
			CallStack.Peek ().SourceValueSet = value;
		}
	}
	#endregion

	/// <summary>
	/// Equal when both stacks hold equal values frame by frame; an empty stack equals an empty stack.
	/// </summary>
	public bool ValuesEqualTo (IValueSet compareTo)
	{
		var other = compareTo as StackedValueSet;
		if (other == null) {
			// Against a non-stack value, only the top frame is compared; an empty stack is never
			// equal to one.
			return CallStack.Count > 0 && CallStack.Peek ().ValuesEqualTo (compareTo);
		}
		if (other.CallStack.Count != CallStack.Count) {
			return false;
		}
		// Both arrays list frames top first, so each pair compared is at the same depth.
		var mine = CallStack.ToArray ();
		var theirs = other.CallStack.ToArray ();
		for (int i = 0; i < mine.Length; i++) {
			if (!mine [i].ValuesEqualTo (theirs [i])) {
				return false;
			}
		}
		return true;
	}

	#region Call stack depth
	/// <summary>
	/// The number of Store calls not yet matched by Load since the last Empty; CombineWith never
	/// changes it.
	/// </summary>
	public int CallStackDepth {
		get {
			return CallStack.Count;
		}
	}
	#endregion

	#region Frame enumeration
	public IEnumerator<IValueSet> GetFrameEnumerator ()
	{
		// Yields the top frame first. Because the iterator is lazy, a Store or Load during
		// enumeration makes Stack's enumerator throw InvalidOperationException.
		foreach (var stackItem in CallStack)
			yield return stackItem;
	}
	#endregion
}
