/// <summary>
/// Has a private constructor and no members, so it cannot be instantiated.
/// </summary>
internal class Utilities {
	private Utilities() {}
}
