using System;

/// <summary>The weight of a <see cref="SubstringMatch"/>: how strongly a hit on it counts. The
/// index nodes give it as a plain number (150 for a full name, 90 for a short name, -100 for a part
/// of an assembly name); the cache file stores it in two bytes.</summary>
internal struct MatchHighlight
{
	private readonly short weight;

	public MatchHighlight(int weight)
	{
		if (weight > short.MaxValue)
			weight = short.MaxValue;
		if (weight < short.MinValue)
			weight = short.MinValue;
		this.weight = (short)weight;
	}

	public static implicit operator MatchHighlight(int weight)
	{
		return new MatchHighlight(weight);
	}

	public static implicit operator int(MatchHighlight highlight)
	{
		return highlight.weight;
	}
}
