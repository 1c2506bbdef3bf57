using System.Collections.Generic;

namespace ZalriLio.Exceptions.Engine
{
	public interface ISessionSearcher
	{
		/// <summary>
		/// Suggests alternative words that can be searched for instead of the given exact word.
		/// </summary>
		IEnumerable< string > SuggestionsForWord( string word );

		/// <summary>
		/// Returns the set of objects where the given word would match, if searched for.
		/// </summary>
		IEnumerable< object > MatchesForWord( string word );

		/// <summary>
		/// Suggests alternative phrases to search that can be searched for instead of the given exact phrase.
		/// </summary>
		IEnumerable<string> SuggestionsForPhrase( string phrase );

		/// <summary>
		/// Returns the set of objects where the given phrase would match, if searched for.
		/// </summary>
		IEnumerable<object> MatchesForPhrase( string phrase );
		}
}
