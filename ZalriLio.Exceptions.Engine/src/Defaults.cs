/// <summary>
/// The types the model falls back on where no loaded type is known: the general reference type
/// (the shared ObjectTypeFallback instance). The general reference type is the root, so the type
/// above it is none.
/// </summary>
internal static class Defaults
{
	public static IType GetInstance()
	{
		return ObjectTypeFallback.GetInstance();
	}

	public static IType GetObjectType()
	{
		return ObjectTypeFallback.GetInstance();
	}

	public static IType DefaultType()
	{
		return ObjectTypeFallback.GetInstance();
	}

	/// <summary>
	/// The base of the general reference type: null, as it is the root of every chain.
	/// </summary>
	public static IType a()
	{
		return null;
	}
}
