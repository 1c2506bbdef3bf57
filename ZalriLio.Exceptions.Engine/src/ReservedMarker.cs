/// <summary>
/// Declares a sealed class holding no state, with only an empty public constructor.
/// </summary>
internal sealed class ReservedMarker
{
	public ReservedMarker()
	{
	}
}
