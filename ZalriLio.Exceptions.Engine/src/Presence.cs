/// <summary>
/// Whether a key (a fact about a value, such as "this is the this pointer") holds for a value:
/// always, never, or on some paths only.
/// </summary>
internal enum Presence
{
	Present = 0,
	Absent = 1,
	Possible = 2
}

/// <summary>
/// Where a key's constraint applies; None drops the constraint from the value.
/// </summary>
internal static class ConstraintLocation
{
	public const Presence None = Presence.Absent;
}

/// <summary>
/// Whether a reference value can be null.
/// </summary>
internal enum NullabilityState
{
	MightBeNull = 0,
	IsNull = 1,
	NotNull = 2
}

/// <summary>
/// What is known about an integer constant: zero and non-zero decide a conditional branch.
/// </summary>
internal enum IntegralState
{
	Unknown = 0,
	Zero = 1,
	One = 2,
	NonZero = 3
}
