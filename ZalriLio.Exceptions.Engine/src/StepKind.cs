/// <summary>
/// What a code point does to the flow of control; each step reports it through its Action.
/// </summary>
internal enum StepKind
{
	Next,
	Nop,
	ContinueFlow,
	CustomControlFlow,
	NewObject,
	CopyExceptionToStack,
	LeaveExceptionHandler,
	EnterTryBlock,
	Call,
	Branch,
	Throw,
	Return
}
