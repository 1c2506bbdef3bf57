using System;
using System.Diagnostics.CodeAnalysis;

/// <summary>Represents a string which occurs, or could possibly occur, in a
/// document.</summary>
[SuppressMessage("Microsoft.Design", "CA1036:OverrideMethodsOnComparableTypes", Justification = "We intentionally override these in our type hierarchy")]
internal sealed class SubstringMatch : ICloneable, IEquatable<SubstringMatch>
{
	#region Fields (4) 

	private readonly string matchString;
	private readonly string originalString;
	private readonly MatchHighlight matchType;
	private readonly uint identifier;

	#endregion Fields 

	#region Constructors (4) 

	/// <summary>Initializes a new instance of the <see cref="SubstringMatch"/> class.</summary>
	/// <remarks>Value stores a case-insensitive copy of the original string.</remarks>
	/// <param name="matchString">The string to be recorded.</param>
	/// <param name="matchType">The type of the string to be recorded.</param>
	/// <param name="identifier">The unique identifier of the String.</param>
	/// <exception cref="InvalidOperationException"><paramref name="matchString"/> is
	/// <see langword="null"/> or contains zero characters.</exception>
	public SubstringMatch(string matchString, MatchHighlight matchType, uint identifier)
	{
		if (string.IsNullOrEmpty(matchString))
			throw new InvalidOperationException("Cannot construct a Match with a null or empty string");

		this.matchString = string.Intern(matchString.ToLower(System.Globalization.CultureInfo.InvariantCulture));
		this.originalString = string.Intern(matchString);
		this.matchType = matchType;
		this.identifier = identifier;
	}

	/// <summary>Initializes a new instance of the <see cref="SubstringMatch"/> class.</summary>
	/// <remarks>Value stores a case-insensitive copy of the original string.</remarks>
	/// <param name="matchString">The string to be recorded.</param>
	/// <param name="matchType">The type of the string to be recorded.</param>
	/// <exception cref="InvalidOperationException"><paramref name="matchString"/> is
	/// <see langword="null"/> or contains zero characters.</exception>
	public SubstringMatch(string matchString, MatchHighlight matchType)
		: this(matchString, matchType, 0)
	{
	}

	/// <summary>Initialises a new instance of the <see cref="SubstringMatch"/> class as a copy
	/// of an existing match with a new <see cref="MatchType"/>.</summary>
	/// <param name="match">The match to copy.</param>
	/// <param name="newMatchType">The new <see cref="MatchType"/>.</param>
	public SubstringMatch(SubstringMatch match, MatchHighlight newMatchType)
	{
		if (match == null)
			throw new ArgumentNullException("match");

		matchString = match.matchString;
		originalString = match.originalString;

		matchType = newMatchType;
		identifier = match.identifier;
	}

	/// <summary>Initialises a new instance of the <see cref="SubstringMatch"/> class as a copy
	/// of an existing match.</summary>
	/// <param name="match">The match to copy.</param>
	public SubstringMatch(SubstringMatch match)
	{
		if (match == null)
			throw new ArgumentNullException("match");

		matchString = match.matchString;
		originalString = match.originalString;
		matchType = match.matchType;
		identifier = match.identifier;
	}

	#endregion Constructors 

	#region Properties (4) 

	/// <summary>Gets the lower-case copy of the recorded string.</summary>
	public string Value
	{
		get
		{
			return matchString;
		}
	}

	/// <summary>Gets the type of the recorded string.</summary>
	public MatchHighlight MatchType
	{
		get
		{
			return matchType;
		}
	}

	/// <summary>Gets the recorded string as it was given.</summary>
	public string OriginalString
	{
		get
		{
			return originalString;
		}
	}

	/// <summary>Gets the identifier of the match.</summary>
	public uint Identifier
	{
		get
		{
			return identifier;
		}
	}

	#endregion Properties 

	#region Interfaces (2) 

	#region ICloneable Members (1)

	/// <summary>Creates a copy of this object.</summary>
	/// <returns>A copy of this object.</returns>
	public object Clone()
	{
		return new SubstringMatch(this);
	}
	#endregion ICloneable Members

	#region IEquatable<SubstringMatch> Members (1)

	/// <summary>
	/// Determines whether two <see cref="SubstringMatch" /> objects are the same.
	/// </summary>
	/// <param name="match">A match.</param>
	/// <returns><see langword="true"/> if both matches have the same value, type and
	/// identifier; otherwise <see langword="false"/></returns>
	public bool Equals(SubstringMatch match)
	{
		if (match == null) return false;

		if (!object.Equals(matchString, match.matchString))
			return false;
		if (!object.Equals(matchType, match.matchType))
			return false;

		if (identifier != match.identifier)
			return false;
		
		return true;
	}
	#endregion IEquatable<SubstringMatch> Members
	#endregion Interfaces 

	#region Methods (2) 

	/// <summary>
	/// Determines whether two <see cref="Object" /> instances are equal.
	/// </summary>
	/// <param name="obj">The object to compare with the current object.</param>
	/// <returns>
	/// Value Condition <see langword="true"/>obj and this instance are the same instance, or if <paramref name="obj"/> equals the value of this instance.<see langword="false"/> Otherwise.
	/// </returns>
	public override bool Equals(object obj)
	{
		if (object.ReferenceEquals(this, obj)) return true;

		return Equals(obj as SubstringMatch);
	}

	/// <summary>
	/// Serves as a hash function for a particular type.
	/// </summary>
	/// <returns>
	/// A hash code for the current <see cref="T:System.Object" />.
	/// </returns>
	public override int GetHashCode()
	{
		unchecked
		{
			int result = matchString.GetHashCode();
			result = 29 * result + matchType.GetHashCode();
			result = 29 * result + (int)identifier;
			return result;
		}
	}

	#endregion Methods 
}
