/// <summary>
/// Pairs a match with a best match; the constructor throws ArgumentException for a null match,
/// while a null best match is accepted.
/// </summary>
internal sealed class MatchPair
{
	readonly SubstringMatch _match;
	readonly SubstringMatch _bestMatch;

	public MatchPair(SubstringMatch match, SubstringMatch bestMatch)
	{
		if (match == null)
		{
			throw new System.ArgumentException("match");
		}

		_match = match;
		_bestMatch = bestMatch;
	}

	public SubstringMatch Match
	{
		get { return _match; }
	}

	public SubstringMatch BestMatch
	{
		get { return _bestMatch; }
	}
}
