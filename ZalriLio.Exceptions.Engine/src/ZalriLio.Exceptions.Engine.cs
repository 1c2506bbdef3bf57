/*
 * Models the control flow and data flow of exception-handling steps, and records control-state
 * calls so they can be replayed later. RecordingControlState stands in for a control state: each
 * call is stored as a playback operation, and PlayBack replays the operations in recorded order
 * into another state. TryBlock wires its catch, filtered catch, finally and fault handlers through
 * event handlers that choose the next sequence numbers. It also hands out one recorder per key
 * through GetControlStateAfterExit and replays them all when its own exit is modelled. Each
 * sequence class models one step: popping, leaving, loading, throwing, creating an object or doing
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Analysis;
using ZalriLio.Exceptions.Engine;
using Strs = global::ZalriLio.Exceptions.Strings;

/// <summary>
/// Queries that need a live control state cannot be answered while recording. CurrentCodeBlock and
/// ActiveCodeBlocks throw AlgorithmTooComplexException, Options throws InvalidOperationException,
/// and methods that return a block or handler list return null.
/// </summary>
internal sealed class RecordingControlState : IControlState, IMessageReceiver
{
RecordingControlState mFollowingState;
/// <summary>
/// The nested recorder is created lazily and reused, so every call on one recorder returns the same
/// instance.
/// </summary>
public IControlState CreateFollowingState( )
{
if( mFollowingState == null )
{
mFollowingState = new RecordingControlState( );
}
return mFollowingState;
}
public void AddFollowingSequenceNumbers( IEnumerable<Int32> followingSequenceNumbers )
{
mMessages.Add( new FollowingSequencesOp( followingSequenceNumbers ) );
}
public void AddCustomSequence( Int32 sequenceNumber, IControlState customControlState, IDataFlowState customDataState )
{
mMessages.Add( new CustomSequenceOp( sequenceNumber, customControlState, customDataState ) );
}
public void EnterCodeBlock( ICodeBlock block )
{
mMessages.Add( new EnterCodeBlockOp( block ) );
}
/// <summary>
/// The recorder cannot know which block is being left, so it returns null. A caller that uses the
/// result, such as LeaveSequence without a target, needs a live control state.
/// </summary>
public ICodeBlock LeaveCodeBlock( IDataFlowState dataState )
{
mMessages.Add( new LeaveCodeBlockOp( dataState ) );
return null;
}
public void LeaveCodeBlock( ICodeBlock block, IDataFlowState dataState )
{
mMessages.Add( new LeaveCodeBlockOp( block, dataState ) );
}
/// <summary>
/// Gives the most pessimistic answer without naming handlers: the exception may be unhandled, with
/// no handler list and no unhandled value set.
/// </summary>
public IEnumerable<BlockValuePair> CodeBlocksForException( IValueSet exceptionValue, out Boolean mightBeUnhandled, out IValueSet unhandledValues )
{
mightBeUnhandled = true;
unhandledValues = null;
return null;
}
public IControlState BranchToActiveExceptionBlock( ICodeBlock catchBlock, IDataFlowState dataState, IValueSet exception )
{
// The returned nested recorder collects the calls made on the branch's control state, so during
// PlayBack they replay inside the branch.
BranchToActiveExceptionBlockOp branch = new BranchToActiveExceptionBlockOp( catchBlock, dataState, exception );
mMessages.Add( branch );
return branch.GetNestedRecorder( );
}
public void ThrowException( ExceptionValue exception, Boolean unhandled )
{
mMessages.Add( new ThrowExceptionOp( exception, unhandled ) );
}
public void ThrowExceptions( IEnumerable<ExceptionValue> exceptions, Boolean unhandled )
{
mMessages.Add( new ThrowExceptionsOp( exceptions, unhandled ) );
}
public ICodeBlock CurrentCodeBlock
{
get
{
throw new AlgorithmTooComplexException( Strs.ExceptionMessages.UnableToPlaybackCurrentBlock( ) );
}
}
public ICodeBlock[] ActiveCodeBlocks
{
get
{
throw new AlgorithmTooComplexException( Strs.ExceptionMessages.UnableToPlaybackActiveBlocks( ) );
}
}
public void CallMethod( IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters, IDataFlowState dataState, IVariable returnVariable, Boolean isVirtual )
{
mMessages.Add( new CallMethodOp( method, instance, parameters, dataState, returnVariable, isVirtual ) );
}
public void ReturnValue( IValueSet returnValue, IDataFlowState dataState )
{
mMessages.Add( new ReturnValueOp( returnValue, dataState ) );
}
public IOptions Options
{
get
{
throw new InvalidOperationException( Strs.ExceptionMessages.CannotRecordInternalOptions( ) );
}
}
public void AddWarning( EngineWarning warning, params Object[] information )
{
mMessages.Add( new AddWarningOp( warning, information ) );
}
public void AddError( EngineError error, params Object[] information )
{
mMessages.Add( new AddErrorOp( error, information ) );
}
/// <summary>
/// Replays into a following state of controlState, not into controlState itself. Each operation
/// gets exceptionState as its data state and runs in recorded order, so calling PlayBack twice
/// sends every operation twice.
/// </summary>
public void PlayBack( IControlState controlState, IDataFlowState exceptionState )
{
controlState = controlState.CreateFollowingState( );
foreach( IPlaybackOperation action in mMessages )
{
action.PlayBackInto( controlState, exceptionState );
}
}
/// <summary>
/// Order matters here, because block entries, block leaves and following sequence numbers must
/// reach the target in the order they were issued.
/// </summary>
readonly List<IPlaybackOperation> mMessages = new List<IPlaybackOperation>( );
public RecordingControlState( )
{
}
sealed class FollowingSequencesOp : IPlaybackOperation
{
readonly List<Int32> mSequenceNumbers;
public FollowingSequencesOp( IEnumerable<Int32> sequenceNumbers )
{
// Copies the numbers at record time, so later changes to the source sequence do not change what is
// replayed.
mSequenceNumbers = new List<Int32>( sequenceNumbers );
}
public void PlayBackInto( IControlState controlState, IDataFlowState dataState )
{
controlState.AddFollowingSequenceNumbers( mSequenceNumbers );
}
}
sealed class CustomSequenceOp : IPlaybackOperation
{
readonly Int32 mSequenceNumber;
readonly IControlState mCustomControlState;
readonly IDataFlowState mCustomDataState;
public CustomSequenceOp( Int32 sequenceNumber, IControlState customControlState, IDataFlowState customDataState )
{
mSequenceNumber = sequenceNumber;
mCustomControlState = customControlState;
mCustomDataState = customDataState;
}
public void PlayBackInto( IControlState controlState, IDataFlowState dataState )
{
IDataFlowState newDataState;
// A custom data state given at record time takes precedence over the playback data state. Either
// way, a following state is created from it and passed on.
if( mCustomDataState != null )
{
newDataState = mCustomDataState.CreateFollowingState( );
}
else
{
newDataState = dataState.CreateFollowingState( );
}
controlState.AddCustomSequence( mSequenceNumber, mCustomControlState, newDataState );
}
}
sealed class EnterCodeBlockOp : IPlaybackOperation
{
readonly ICodeBlock mBlock;
public EnterCodeBlockOp( ICodeBlock codeBlock )
{
mBlock = codeBlock;
}
public void PlayBackInto( IControlState controlState, IDataFlowState dataState )
{
controlState.EnterCodeBlock( mBlock );
}
}
sealed class LeaveCodeBlockOp : IPlaybackOperation
{
readonly ICodeBlock mBlock;
readonly IDataFlowState mDataState;
public LeaveCodeBlockOp( IDataFlowState dataState )
{
mDataState = dataState;
}
public LeaveCodeBlockOp( ICodeBlock codeBlock, IDataFlowState dataState )
{
mBlock = codeBlock;
mDataState = dataState;
}
public void PlayBackInto( IControlState controlState, IDataFlowState dataState )
{
// A null block selects the one-argument overload, matching the overload recorded by the
// one-argument LeaveCodeBlock.
if( mBlock == null )
{
controlState.LeaveCodeBlock( mDataState );
}
else
{
controlState.LeaveCodeBlock( mBlock, mDataState );
}
}
}
sealed class BranchToActiveExceptionBlockOp : IPlaybackOperation
{
readonly ICodeBlock mBlock;
readonly IDataFlowState mDataState;
readonly IValueSet mException;
readonly RecordingControlState mResultState;
public BranchToActiveExceptionBlockOp( ICodeBlock catchBlock, IDataFlowState dataState, IValueSet exception )
{
mBlock = catchBlock;
mDataState = dataState;
// The exception set is cloned at record time, so it must not be null; the replay passes this clone
// rather than the caller's set.
mException = exception.Clone( );
mResultState = new RecordingControlState( );
}
public void PlayBackInto( IControlState controlState, IDataFlowState dataState )
{
// The branch's data state is a following state of the playback data state, merged with the
// recorded state using the playback state's type provider. The nested recorder then replays into
// the control state that the branch returns, using the unmerged playback data state.
IDataFlowState state = dataState.CreateFollowingState( );
state.MergeWith( mDataState, dataState.TypeProvider );
IControlState r = controlState.BranchToActiveExceptionBlock( mBlock, state, mException );
mResultState.PlayBack( r, dataState );
}
public RecordingControlState GetNestedRecorder( )
{
return mResultState;
}
}
sealed class ThrowExceptionOp : IPlaybackOperation
{
readonly ExceptionValue mException;
readonly Boolean mUnhandled;
public ThrowExceptionOp( ExceptionValue exception, Boolean unhandled )
{
mException = exception;
mUnhandled = unhandled;
}
public void PlayBackInto( IControlState controlState, IDataFlowState dataState )
{
controlState.ThrowException( mException, mUnhandled );
}
}
sealed class ThrowExceptionsOp : IPlaybackOperation
{
readonly List<ExceptionValue> mExceptions;
readonly Boolean mUnhandled;
public ThrowExceptionsOp( IEnumerable<ExceptionValue> exception, Boolean unhandled )
{
// Takes a snapshot of the exceptions at record time.
mExceptions = new List<ExceptionValue>( exception );
mUnhandled = unhandled;
}
public void PlayBackInto( IControlState controlState, IDataFlowState dataState )
{
controlState.ThrowExceptions( mExceptions, mUnhandled );
}
}
sealed class CallMethodOp : IPlaybackOperation
{
readonly IMethodReference mCalledMethod;
readonly IValueSet mInstance;
readonly List<IValueSet> mArguments;
readonly IDataFlowState mIntialState;
readonly IVariable mReturnVariable;
readonly Boolean mIsVirtual;
public CallMethodOp( IMethodReference method, IValueSet instance, IEnumerable<IValueSet> arguments, IDataFlowState dataState, IVariable returnVariable, Boolean isVirtual )
{
mCalledMethod = method;
// The instance and every argument are cloned here, so none may be null. The data state, by
// contrast, is kept by reference and merged in only at playback.
mInstance = instance.Clone( );
mArguments = new List<IValueSet>( );
mIntialState = dataState;
mReturnVariable = returnVariable;
mIsVirtual = isVirtual;
foreach( IValueSet arg in arguments )
{
mArguments.Add( arg.Clone( ) );
}
}
public void PlayBackInto( IControlState controlState, IDataFlowState dataState )
{
// Uses the same merge as the branch operation: a following state of the playback data state merged
// with the recorded state.
IDataFlowState newDataState = dataState.CreateFollowingState( );
newDataState.MergeWith( mIntialState, dataState.TypeProvider );
controlState.CallMethod( mCalledMethod, mInstance, mArguments, newDataState, mReturnVariable, mIsVirtual );
}
}
sealed class AddWarningOp : IPlaybackOperation
{
readonly EngineWarning mWarning;
readonly Object[] mWarningInformation;
public AddWarningOp( EngineWarning warning, Object[] warningInformation )
{
mWarning = warning;
mWarningInformation = warningInformation;
}
/// <summary>
/// The target control state must also implement IMessageReceiver, or this cast throws
/// InvalidCastException at replay.
/// </summary>
public void PlayBackInto( IControlState controlState, IDataFlowState dataState )
{
( (IMessageReceiver)controlState ).AddWarning( mWarning, mWarningInformation );
}
}
sealed class AddErrorOp : IPlaybackOperation
{
readonly EngineError mError;
readonly Object[] mWarningInformation;
public AddErrorOp( EngineError warning, Object[] warningInformation )
{
mError = warning;
mWarningInformation = warningInformation;
}
/// <summary>
/// Has the same IMessageReceiver cast requirement as AddWarningOp.
/// </summary>
public void PlayBackInto( IControlState controlState, IDataFlowState dataState )
{
( (IMessageReceiver)controlState ).AddError( mError, mWarningInformation );
}
}
sealed class ReturnValueOp : IPlaybackOperation
{
readonly IValueSet mReturnValue;
readonly IDataFlowState mDataState;
public ReturnValueOp( IValueSet returnValueSet, IDataFlowState dataState )
{
mReturnValue = returnValueSet.Clone( );
mDataState = dataState;
}
public void PlayBackInto( IControlState controlState, IDataFlowState dataState )
{
// Unlike CallMethodOp, this replays the recorded data state as is and ignores the playback data
// state.
controlState.ReturnValue( mReturnValue, mDataState );
}
}
/// <summary>
/// Each recorded call replays itself into a control state, given the data state passed down by
/// PlayBack.
/// </summary>
interface IPlaybackOperation
{
void PlayBackInto( IControlState controlState, IDataFlowState dataState );
}
}

/// <summary>
/// A continue-flow step that discards stack values by loading from the unspecified variable once
/// per pop.
/// </summary>
internal sealed class StackPopSequence : JumpStep, ICodePoint
{
private Int32 mPopCount;
public StackPopSequence( Int32 sequenceNumber, IEnumerable<Int32> nextSequence, Int32 popCount )
: base( sequenceNumber, nextSequence )
{
// The check runs after the base constructor has stored the successors. At least one successor is
// required; otherwise ArgumentException names nextSequence.
if( NextSequence == null || NextSequence.Count < 1 )
{
throw new ArgumentException( Strs.ExceptionMessages.ControlFlowRequiresNextSequencePoints( ), "nextSequence" );
}
// Only this constructor sets the pop count. The others leave it at zero, so their ModelDataFlow
// makes no loads.
mPopCount = popCount;
}
public StackPopSequence( Int32 sequenceNumber, IEnumerable<Int32> nextSequence )
: base( sequenceNumber, nextSequence )
{
if( NextSequence == null || NextSequence.Count < 1 )
{
throw new ArgumentException( Strs.ExceptionMessages.ControlFlowRequiresNextSequencePoints( ), "nextSequence" );
}
}
public StackPopSequence( Int32 sequenceNumber, Int32[] nextSequence )
: base( sequenceNumber, nextSequence )
{
if( NextSequence == null || NextSequence.Count < 1 )
{
throw new ArgumentException( Strs.ExceptionMessages.ControlFlowRequiresNextSequencePoints( ), "nextSequence" );
}
}
/// <summary>
/// Takes the generator's default sequence number when none is given.
/// </summary>
public StackPopSequence( Int32[] nextSequence )
: this( SequenceNumberGenerator.DefaultSequenceNumber( ), nextSequence )
{
}
public StackPopSequence( IEnumerable<Int32> nextSequence )
: this( SequenceNumberGenerator.DefaultSequenceNumber( ), nextSequence )
{
}
public StepKind Action
{
get
{
return StepKind.ContinueFlow;
}
}
public void ModelDataFlow( IDataFlowState dataState )
{
// For example, a pop count of 2 runs the loop twice and makes two loads; a count of 0 or less
// makes none.
for( Int32 i = 0; i < mPopCount; i++ )
{
dataState.Load( UnspecifiedVariable.GetInstance( ) );
}
}
}

/// <summary>
/// Models a leave instruction. With a target, control is routed outward through the enclosing
/// try/catch states until one contains the target. Without a target, the current block is left and
/// that block's exit modelling picks the successor.
/// </summary>
internal sealed class LeaveSequence : ICodePoint
{
private readonly Int32 mSequenceNumber;
private readonly Boolean mCanLeaveMethod;
private readonly Int32 mLeaveTo;
public LeaveSequence( Int32 sequenceNumber, Int32 leaveTo )
{
mSequenceNumber = sequenceNumber;
mCanLeaveMethod = true;
mLeaveTo = leaveTo;
}
/// <summary>
/// Leaves mCanLeaveMethod false and mLeaveTo zero, which selects the leave-current-block path in
/// ModelControlFlow.
/// </summary>
public LeaveSequence( Int32 sequenceNumber )
{
mSequenceNumber = sequenceNumber;
}
public Int32 SequenceNumber
{
get
{
return mSequenceNumber;
}
}
public StepKind Action
{
get
{
return StepKind.CustomControlFlow;
}
}
public void ModelDataFlow( IDataFlowState dataState )
{
// Empties the data state for the unspecified variable before control flow is modelled.
dataState.Empty( UnspecifiedVariable.GetInstance( ) );
}
void ICodePoint.ModelControlFlow( IControlState controlState, IDataFlowState stateAfterDataFlow )
{
// The owner is the block enclosing the current one; it is re-entered below when the target lies
// inside it. CurrentCodeBlock throws on a RecordingControlState, so this method needs a live
// control state.
ICodeBlock currentBlock = null;
if( controlState.CurrentCodeBlock != null )
{
currentBlock = controlState.CurrentCodeBlock.Owner;
}
// Outside any block, a target simply becomes the next sequence number. Without a target there is
// no block to leave, so AlgorithmNotUnderstoodException is thrown.
if( controlState.CurrentCodeBlock == null )
{
if( mCanLeaveMethod )
{
controlState.AddFollowingSequenceNumbers( new Int32[ ]
{
mLeaveTo
} );
return;
}
else
{
throw new AlgorithmNotUnderstoodException( Strs.ExceptionMessages.LeaveInstructionsChangeMethod( ) );
}
}
if( mCanLeaveMethod )
{
ExitRouter exited = new ExitRouter( controlState, stateAfterDataFlow, SequenceNumber );
// Steps outward until a state's range contains the target, with the entry inclusive and the final
// number exclusive. Example: leaveTo 40 against a state spanning entry 10 to final 50 stops the
// loop, since 50 > 40 and 10 <= 40. With leaveTo 50 that state is passed and routing continues
// outward.
while( exited.TryBlockCatchPassControlState != null )
{
if( exited.TryBlockCatchPassControlState.FinalSequenceNumber > mLeaveTo &&
exited.TryBlockCatchPassControlState.EntrySequenceNumber <= mLeaveTo )
{
break;
}
exited.TryBlockCatchPassStep( "leave-" + SequenceNumber, true );
}
if( exited.TryBlockCatchPassEdge != null )
{
// Re-enters the enclosing block when the target falls within its range, so the target is modelled
// inside that block.
if( currentBlock != null &&
currentBlock.EntrySequenceNumber <= mLeaveTo &&
currentBlock.FinalSequenceNumber > mLeaveTo )
{
exited.TryBlockCatchPassEdge.EnterCodeBlock( currentBlock );
}
exited.TryBlockCatchPassEdge.AddFollowingSequenceNumbers( new List<Int32>( ) { mLeaveTo } );
}
// Finish runs on every targeted path, whether or not an edge remains.
exited.TryBlockCatchPassFinish( );
}
else
{
// The block is left with a following data state. The leave point is recorded on the block first,
// then its exit data flow runs, then its exit control flow, in that order.
IDataFlowState state = stateAfterDataFlow.CreateFollowingState( );
ICodeBlock block = controlState.LeaveCodeBlock( state );
block.AddLeavingSequencePoint( SequenceNumber );
block.ModelDataFlowOnExit( state );
block.ModelControlFlowOnExit( controlState, state );
}
}
}

/// <summary>
/// Loads from one variable and optionally stores the result into another; whether a store target
/// exists decides the step kind.
/// </summary>
internal sealed class LoadSequence : JumpStep, ICodePoint
{
private readonly IVariable mLoadFrom;
private readonly IVariable mStoreTo;
/// <summary>
/// This overload gives the base no successor sequence numbers.
/// </summary>
public LoadSequence( Int32 sequenceNumber, IVariable loadFrom, IVariable storeTo )
: base( sequenceNumber, new Int32[ ]
{
} )
{
// loadFrom is required; storeTo may be null, in which case the loaded value is not stored.
if( loadFrom == null )
{
throw new ArgumentNullException( "loadFrom", Strs.ExceptionMessages.ExceptionStoreSequencePointRequiresLoadFrom( ) );
}
mLoadFrom = loadFrom;
mStoreTo = storeTo;
}
public LoadSequence( Int32 sequenceNumber, Int32 nextSequence, IVariable loadFrom, IVariable storeTo )
: base( sequenceNumber, new Int32[ ]
{
nextSequence
} )
{
if( loadFrom == null )
{
throw new ArgumentNullException( "loadFrom", Strs.ExceptionMessages.ExceptionStoreSequencePointRequiresLoadFrom( ) );
}
mLoadFrom = loadFrom;
mStoreTo = storeTo;
}
public StepKind Action
{
get
{
// No store target marks leaving an exception handler; with a target, the exception is copied to
// the stack.
if( mStoreTo == null )
{
return StepKind.LeaveExceptionHandler;
}
else
{
return StepKind.CopyExceptionToStack;
}
}
}
public IVariable LoadFrom
{
get
{
return mLoadFrom;
}
}
public IVariable StoreTo
{
get
{
return mStoreTo;
}
}
public void ModelDataFlow( IDataFlowState dataState )
{
IValueSet value = dataState.Load( mLoadFrom );
if( mStoreTo != null )
{
dataState.Store( mStoreTo, value );
}
}
}

internal sealed partial class NewObjectSequence : JumpStep, ICodePoint
{
private readonly IType mNewType;
private readonly IVariable mStore;
private readonly Boolean mCallsConstructor;
/// <summary>
/// Chains to the five-argument constructor with true as its last argument.
/// </summary>
public NewObjectSequence( Int32 sequenceNumber, Int32 nextSequence, IType newType, IVariable store )
: this( sequenceNumber, nextSequence, newType, store, true )
{
}
public IntegralState Owner
{
get
{
return mOwner;
}
}
/// <summary>
/// The owner is set after construction, and Owner returns whatever was set last.
/// </summary>
public void SetOwner( IntegralState owner )
{
mOwner = owner;
}
public StepKind Action
{
get
{
return StepKind.NewObject;
}
}
public IVariable Store
{
get
{
return mStore;
}
}
public IType NewType
{
get
{
return mNewType;
}
}
}

/// <summary>
/// The thrown value passes between the two modelling passes through the data state's intermediate
/// state. ModelDataFlow must therefore run on the same state before ModelControlFlow.
/// </summary>
internal sealed class ThrowSequence : JumpStep, ICodePoint
{
readonly IVariable mLoadFrom;
/// <summary>
/// Only a sequence number is passed to the base, so no successors are given.
/// </summary>
public ThrowSequence( Int32 sequenceNumber, IVariable loadFrom )
: base( sequenceNumber )
{
if( loadFrom == null )
{
throw new ArgumentNullException( "loadFrom", Strs.ExceptionMessages.LoadExceptionInstructionRequiresSlot( ) );
}
mLoadFrom = loadFrom;
}
public StepKind Action
{
get
{
return StepKind.LeaveExceptionHandler;
}
}
public IVariable LoadFrom
{
get
{
return mLoadFrom;
}
}
public void ModelDataFlow( IDataFlowState state )
{
// Stores a clone under the ExceptionToThrow key, replacing any earlier entry.
state.IntermediateState[ "ExceptionToThrow" ] = state.Load( LoadFrom ).Clone( );
}
void ICodePoint.ModelControlFlow( IControlState controlState, IDataFlowState dataState )
{
// A null data state, or an entry that is missing or not a value set, makes the throw a no-op
// rather than an error.
if( dataState == null )
{
return;
}
IValueSet exception = dataState.IntermediateState[ "ExceptionToThrow" ] as IValueSet;
if( exception == null )
{
return;
}
// This step is recorded as the exception's source, and false is passed for unhandled.
controlState.ThrowException( new ExceptionValue( exception, this ), false );
}
}

/// <summary>
/// Represents a protected region from its own sequence number up to FinalSequenceNumber. Catch
/// exits go through FinallyCatchEnd, finally exits through CatchStart, and fault exits through
/// FinallyStart. Owner is null, so this block has no enclosing block.
/// </summary>
internal sealed class TryBlock : ICodePoint, ICodeBlock
{
readonly List<IExceptionBlock> mCatchBlocks;
ICodeBlock mFinallyBlock;
ICodeBlock mFaultBlock;
readonly Int32 mSequenceNumber;
/// <summary>
/// Zero unless the four-argument constructor is used; it is read only when there is no body.
/// </summary>
readonly Int32 mNextSequenceNumber;
Int32 mExitSequence;
/// <summary>
/// While false, ending a handler or leaving the block adds no exit successor; only a finally entry
/// can be added.
/// </summary>
Boolean mHasExit;
ICodePoint mBody;
readonly Int32 mFinalSequenceNumber;
List<Int32> mLeavingSequencePoints;
/// <summary>
/// Holds one recorder per key from GetControlStateAfterExit; all are replayed when this block's
/// exit is modelled.
/// </summary>
readonly Dictionary<Object, RecordingControlState> mFinallyControlStates = new Dictionary<Object, RecordingControlState>( );
public TryBlock( Int32 sequenceNumber, Int32 finalSequenceNumber )
{
mSequenceNumber = sequenceNumber;
mHasExit = false;
mCatchBlocks = new List<IExceptionBlock>( );
mBody = null;
mFinalSequenceNumber = finalSequenceNumber;
}
public TryBlock( Int32 sequenceNumber, Int32 nextSequenceNumber, Int32 finalSequenceNumber, Int32 exitSequenceNumber )
{
mSequenceNumber = sequenceNumber;
mNextSequenceNumber = nextSequenceNumber;
mHasExit = true;
mExitSequence = exitSequenceNumber;
mCatchBlocks = new List<IExceptionBlock>( );
mBody = null;
mFinalSequenceNumber = finalSequenceNumber;
}
/// <summary>
/// Each catch clause stores the caught value on entry and loads it on exit. When it ends, control
/// continues to the fault block, the finally block or the exit sequence.
/// </summary>
public void AddCatchBlock( Int32 tryFirst, Int32 tryLast, IType exceptionType )
{
MultipleCatchClause catchClause = new MultipleCatchClause( tryFirst, tryLast );
catchClause.ExceptionType = exceptionType;
( (HandlerBlock)catchClause ).Owner = this;
catchClause.AddEnterDataFlowHandler( new NodeEventHandler( StoreExceptionSequencePoint ) );
catchClause.AddExitDataFlowHandler( new NodeEventHandler( LoadExceptionSequencePoint ) );
catchClause.AddExitControlFlowHandler( new MatchEventHandler( FinallyCatchEnd ) );
mCatchBlocks.Add( catchClause );
}
public void AddFilteredCatchBlock( Int32 tryFirst, Int32 tryLast, Int32 filterFirst, Int32 filterLast )
{
MultipleCatchClause content = new MultipleCatchClause( tryFirst, tryLast );
// The filter block gets the same store and load data-flow handlers but no control-flow handler
// here, so its exit adds no successor from this block.
HandlerBlock clause = new HandlerBlock( filterFirst, filterLast );
clause.AddEnterDataFlowHandler( new NodeEventHandler( StoreExceptionSequencePoint ) );
clause.AddExitDataFlowHandler( new NodeEventHandler( LoadExceptionSequencePoint ) );
content.FilterBlock = clause;
( (HandlerBlock)content ).Owner = this;
content.AddEnterDataFlowHandler( new NodeEventHandler( StoreExceptionSequencePoint ) );
content.AddExitDataFlowHandler( new NodeEventHandler( LoadExceptionSequencePoint ) );
content.AddExitControlFlowHandler( new MatchEventHandler( FinallyCatchEnd ) );
mCatchBlocks.Add( content );
}
public void SetFinallyBlock( Int32 fFirst, Int32 fLast )
{
HandlerBlock finallyBlock = new HandlerBlock( fFirst, fLast );
finallyBlock.Owner = this;
// When the finally block ends, control goes to the exit sequence if one was set.
finallyBlock.AddExitControlFlowHandler( new MatchEventHandler( CatchStart ) );
mFinallyBlock = finallyBlock;
}
public void SetFaultBlock( Int32 fFirst, Int32 fLast )
{
HandlerBlock faultBlock = new HandlerBlock( fFirst, fLast );
faultBlock.Owner = this;
faultBlock.AddExitDataFlowHandler( new NodeEventHandler( LoadExceptionSequencePoint ) );
// When a fault block ends, control goes to the finally block if there is one, otherwise to the
// exit sequence.
faultBlock.AddExitControlFlowHandler( new MatchEventHandler( FinallyStart ) );
mFaultBlock = faultBlock;
}
public ICodePoint Body
{
get
{
return mBody;
}
}
public void SetBody( ICodePoint body )
{
mBody = body;
}
public Int32 SequenceNumber
{
get
{
return mSequenceNumber;
}
}
public StepKind Action
{
get
{
return StepKind.EnterTryBlock;
}
}
public void ModelDataFlow( IDataFlowState dataState )
{
if( mBody != null )
{
mBody.ModelDataFlow( dataState );
}
}
void ICodePoint.ModelControlFlow( IControlState controlState, IDataFlowState dataState )
{
// The block is entered before its body is modelled, so the body's steps see this block as current.
// With no body, control falls to mNextSequenceNumber.
controlState.EnterCodeBlock( this );
if( mBody != null )
{
mBody.ModelControlFlow( controlState, dataState );
}
else
{
controlState.AddFollowingSequenceNumbers( new Int32[ ]
{
mNextSequenceNumber
} );
}
}
public ICodeBlock Owner
{
get
{
return null;
}
}
public Int32 EntrySequenceNumber
{
get
{
return SequenceNumber;
}
}
public Int32 FinalSequenceNumber
{
get
{
return mFinalSequenceNumber;
}
}
public Int32 ExitSequenceNumber
{
get
{
return mExitSequence;
}
}
public void SetExitSequenceNumber( Int32 exitSequenceNumber )
{
mHasExit = true;
mExitSequence = exitSequenceNumber;
}
public ICodeBlock FinallyBlock
{
get
{
return mFinallyBlock;
}
set
{
// The new block must name this try block as its owner; a null value throws NullReferenceException
// when its Owner is read.
if( value.Owner != this )
{
throw new InvalidOperationException( Strs.ExceptionMessages.ParentOfBlockMustEnclosingBlock( ) );
}
mFinallyBlock = value;
}
}
public ICodeBlock FaultBlock
{
get
{
return mFaultBlock;
}
set
{
if( value.Owner != this )
{
throw new InvalidOperationException( Strs.ExceptionMessages.ParentOfFaultBlockMustBeEnclosingBlock( ) );
}
mFaultBlock = value;
}
}
public IEnumerable<IExceptionBlock> CatchBlocks
{
get
{
return mCatchBlocks;
}
}
public IControlState GetControlStateAfterExit( Object key )
{
// Creates a fresh recorder for the key, replacing any recorder stored under it. Calls recorded
// into it replay when this block's exit is modelled.
return mFinallyControlStates[ key ] = new RecordingControlState( );
}
public void ModelDataFlowOnEntry( IDataFlowState controlState )
{
}
public void ModelDataFlowOnExit( IDataFlowState controlState )
{
}
/// <summary>
/// With a finally block, control enters it and goes to its entry point; otherwise it goes to the
/// exit sequence, if there is one. Then every recorded after-exit state replays, in dictionary
/// order, into the same control state and data state.
/// </summary>
public void ModelControlFlowOnExit( IControlState controlState, IDataFlowState stateAfterDataFlow )
{
if( FinallyBlock == null )
{
if( mHasExit )
{
controlState.AddFollowingSequenceNumbers( new Int32[ ]
{
mExitSequence
} );
}
}
else
{
controlState.EnterCodeBlock( FinallyBlock );
controlState.AddFollowingSequenceNumbers( new Int32[ ]
{
FinallyBlock.EntrySequenceNumber
} );
}
if( mFinallyControlStates.Count > 0 )
{
foreach( RecordingControlState fcs in mFinallyControlStates.Values )
{
fcs.PlayBack( controlState, stateAfterDataFlow );
}
}
}
private void CatchStart( Object sender, CodeBlockModelControlFlowEventArgs args )
{
if( mHasExit )
{
args.ControlState.AddFollowingSequenceNumbers( new Int32[ ]
{
mExitSequence
} );
}
}
private void FinallyStart( Object sender, CodeBlockModelControlFlowEventArgs args )
{
if( FinallyBlock == null )
{
if( mHasExit )
{
args.ControlState.AddFollowingSequenceNumbers( new Int32[ ]
{
mExitSequence
} );
}
}
else
{
args.ControlState.EnterCodeBlock( FinallyBlock );
args.ControlState.AddFollowingSequenceNumbers( new Int32[ ]
{
FinallyBlock.EntrySequenceNumber
} );
}
}
private void StoreExceptionSequencePoint( Object sender, CodeBlockModelDataFlowEventArgs args )
{
// Reads the caught value from the reference slot, then writes it back there and into the
// unspecified slot, so both hold it inside the handler.
IValueSet caught = args.DataState.Load( ReferenceVariable.GetInstance( ) );
args.DataState.Store( ReferenceVariable.GetInstance( ), caught );
args.DataState.Store( UnspecifiedVariable.GetInstance( ), caught );
}
private void LoadExceptionSequencePoint( Object sender, CodeBlockModelDataFlowEventArgs args )
{
args.DataState.Load( ReferenceVariable.GetInstance( ) );
}
/// <summary>
/// Both handlers can be queued: with both a fault and a finally block, both entry points are added
/// as following sequences. The exit sequence is added only when there is no finally block.
/// </summary>
private void FinallyCatchEnd( Object sender, CodeBlockModelControlFlowEventArgs args )
{
if( FaultBlock != null )
{
args.ControlState.EnterCodeBlock( FaultBlock );
args.ControlState.AddFollowingSequenceNumbers( new Int32[ ]
{
FaultBlock.EntrySequenceNumber
} );
}
if( FinallyBlock != null )
{
args.ControlState.EnterCodeBlock( FinallyBlock );
args.ControlState.AddFollowingSequenceNumbers( new Int32[ ]
{
FinallyBlock.EntrySequenceNumber
} );
return;
}
if( mHasExit )
{
args.ControlState.AddFollowingSequenceNumbers( new Int32[ ]
{
mExitSequence
} );
}
}
public void AddLeavingSequencePoint( Int32 sequencePoint )
{
// Keeps each point once, so a repeated leave from the same sequence point is ignored.
if( mLeavingSequencePoints == null )
{
mLeavingSequencePoints = new List<int>( );
mLeavingSequencePoints.Add( sequencePoint );
}
else if( !mLeavingSequencePoints.Contains( sequencePoint ) )
{
mLeavingSequencePoints.Add( sequencePoint );
}
}
public IEnumerable<Int32> LeavingSequencePoints
{
get
{
if( mLeavingSequencePoints != null )
{
// Returns a read-only wrapper over the live list, so later additions show through; returns an
// empty array when nothing was recorded.
return new ReadOnlyCollection<Int32>( mLeavingSequencePoints );
}
else
{
return new Int32[ ]
{
};
}
}
}
/// <summary>
/// Clears per-run state here, in every handler, and in the body when the body is itself a block.
/// The next analysis pass then starts without old recordings or leaving points.
/// </summary>
public void ResetControlStates( )
{
mFinallyControlStates.Clear( );
mLeavingSequencePoints = null;
if( FinallyBlock != null )
{
FinallyBlock.ResetControlStates( );
}
if( FaultBlock != null )
{
FaultBlock.ResetControlStates( );
}
if( mCatchBlocks != null )
{
foreach( IExceptionBlock clause in mCatchBlocks )
{
clause.ResetControlStates( );
}
}
if( mBody is ICodeBlock )
{
( (ICodeBlock)(mBody) ).ResetControlStates( );
}
}
public override bool Equals( Object obj )
{
TryBlock that = obj as TryBlock;
if( that == null )
{
return false;
}
// Equality needs the same sequence number and the same body reference. The hash uses only the
// sequence number, which equal blocks share.
return ( that.mSequenceNumber == mSequenceNumber && that.mBody == mBody );
}
public override int GetHashCode( )
{
return mSequenceNumber.GetHashCode( );
}
}

/// <summary>
/// A step with no data-flow effect.
/// </summary>
internal sealed class NoOpSequence : JumpStep, ICodePoint
{
public NoOpSequence( Int32 sequenceNumber )
: base( sequenceNumber )
{
}
public NoOpSequence( Int32 sequenceNumber, Int32 nextSequence )
: base( sequenceNumber, new Int32[ ]
{
nextSequence
} )
{
}
/// <summary>
/// Relies on the base's parameterless constructor for the sequence number and successors.
/// </summary>
public NoOpSequence( )
{
}
public StepKind Action
{
get
{
return StepKind.Nop;
}
}
public void ModelDataFlow( IDataFlowState dataState )
{
}
}

/// <summary>
/// Pairs a handler block with the exception value set that reaches it; this is the item type
/// returned by CodeBlocksForException.
/// </summary>
internal struct BlockValuePair
{
public readonly ICodeBlock codeBlock;
public readonly IValueSet exceptionValue;
internal BlockValuePair( ICodeBlock block, IValueSet ex )
{
codeBlock = block;
exceptionValue = ex;
}
}

/// <summary>
/// A single shared variable used where a step touches a value with no named slot, such as the pops
/// in StackPopSequence and the Empty in LeaveSequence.
/// </summary>
internal sealed class UnspecifiedVariable : IVariable
{
/// <summary>
/// The constructor is private and GetInstance returns the one instance, so a reference comparison
/// identifies it.
/// </summary>
UnspecifiedVariable( )
{
}
public static IVariable GetInstance( )
{
return singleton;
}
public IValueSet CreateValue( )
{
// Each call makes a new stacked value set bound to this variable.
return new StackedValueSet( this );
}
public IType BaseType
{
get
{
return Defaults.DefaultType( );
}
}
public IValueSet LoadDefaultValue( ITypeProvider typeProvider )
{
// There is no default value, so callers get null.
return null;
}
public IVariable NewVariableByBindingType( IType bindTo )
{
// This variable cannot be rebound to a type, so the call always throws.
throw new InvalidOperationException( );
}
public Boolean IsVolatile
{
get
{
return false;
}
}
public Boolean StoreInClone
{
get
{
return true;
}
}
static readonly UnspecifiedVariable singleton = new UnspecifiedVariable( );
}
