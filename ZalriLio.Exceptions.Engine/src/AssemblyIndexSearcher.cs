/*
 * Runs name searches across several assemblies, each paired with a match store. Every query opens
 * a PrefixSearcher enumerator per non-null store and pulls from them in rounds, one match per live
 * store per round, until a limit is reached or all stores run dry. Suggestion methods return
 * strings, deduplicated and ordered by CompareByWordPosition. Match methods pass each stored name
 * to ResolveComboName with that store's assembly and lazily yield the assembly, class, method or
 * namespace it denotes. Phrase queries search the stores with one chosen segment and then filter
 * on the whole phrase.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Engine;
using System.Collections.ObjectModel;

internal sealed class AssemblyIndexSearcher : ISessionSearcher
{
    /// <summary>
    /// Fixed when the searcher is built; a pair may carry a null store, which every search skips.
    /// </summary>
    private readonly ReadOnlyCollection<KeyValuePair<IAssembly, IMatchStore>> indexes;
    public AssemblyIndexSearcher(IEnumerable<KeyValuePair<IAssembly, IMatchStore>> indexes)
    {
        this.indexes = new ReadOnlyCollection<KeyValuePair<IAssembly, IMatchStore>>(new List<KeyValuePair<IAssembly, IMatchStore>>(indexes));
    }

    /// <summary>
    /// Display order: equal strings tie, nulls go last, then names where the word starts earlier in
    /// the lowercased text, then shorter names, then CompareTo. With word "list", "List" (index 0)
    /// precedes "ArrayList" (index 5), and "List" precedes "Lists" by length.
    /// </summary>
    private static int CompareByWordPosition(string left, string right, string word)
    {
        if (left == right) return 0;
        if (left == null) return 1;
        if (right == null) return -1;
        int leftStart = left.ToLowerInvariant().IndexOf(word);
        int rightStart = right.ToLowerInvariant().IndexOf(word);
        if (leftStart > rightStart) return 1;
        if (leftStart < rightStart) return -1;
        if (left.Length < right.Length) return -1;
        if (left.Length > right.Length) return 1;
        return left.CompareTo(right);
    }

    /// <summary>
    /// The first three characters select the kind of object and the rest is its name; a string
    /// under three characters or an unhandled prefix gives null.
    /// </summary>
    private static object ResolveComboName(IAssembly assembly, string comboName)
    {
        if (comboName == null || comboName.Length < 3) return null;
        string type = comboName.Substring(0, 3);
        string name = comboName.Substring(3);
        switch (type)
        {
            case "_A:":
                return assembly;
            case "_C:":
                IClass cl;
                // A missing class becomes null, so callers skip the entry instead of ending the
                // search.
                try
                {
                    cl = assembly[name];
                }
                catch (TypeNotFoundException)
                {
                    cl = null;
                }
                return cl;
            case "_M:":
                // Splits at the last dot: "_M:Ns.Type.Run" gives class "Ns.Type" and method "Run";
                // with no dot the result is null.
                int lastDot = -1;
                for (int i = name.Length - 1; i >= 0; i--) if (name[i] == '.')
                    {
                        lastDot = i;
                        break;
                    }
                if (lastDot == -1) return null;
                string className = name.Substring(0, lastDot);
                string methodName = name.Substring(lastDot + 1);
                IClassMethod method;
                // Only TypeNotFoundException is caught; any other exception from either indexer
                // reaches the caller.
                try
                {
                    method = assembly[className][methodName];
                }
                catch (TypeNotFoundException)
                {
                    method = null;
                }
                return method;
            case "_N:":
                if (assembly == null || string.IsNullOrEmpty(name)) return null;
                return new NamespaceInfo(name, assembly);
        }
        return null;
    }

    /// <summary>
    /// Takes at most 100 matches per store. The 200 limit is checked once per round, so the last
    /// round can exceed it by up to one less than the number of stores.
    /// </summary>
    public IEnumerable<string> SuggestionsForWord(string word)
    {
        word = word.ToLowerInvariant();
        // Filled from the front only for non-null stores, so trailing slots can stay null; the
        // loops skip null slots.
        IEnumerator<MatchPair>[] enumerators = new IEnumerator<MatchPair>[indexes.Count];
        int i = 0;
        foreach (KeyValuePair<IAssembly, IMatchStore> it in indexes)
        {
            if (it.Value != null) enumerators[i++] = new PrefixSearcher(it.Value).FindMatches(word, 100).GetEnumerator();
        }
        int count = 0;
        Dictionary<string, string> keys = new Dictionary<string, string>();
        MatchPair[] next = new MatchPair[indexes.Count];
        List<string> ret = new List<string>();
        while (count < 200)
        {
            bool anyFound = false;
            i = 0;
            for (; i < enumerators.Length; i++) if (enumerators[i] != null)
            {
                if (enumerators[i].MoveNext())
                {
                    next[i] = enumerators[i].Current;
                    anyFound = true;
                }
                else
                {
                    // An exhausted enumerator is cleared so later rounds skip it; a round in which
                    // none produced a match ends the search.
                    next[i] = null;
                    enumerators[i] = null;
                }
            }
            if (!anyFound) break;
            // Sorting before adding decides which OriginalString wins when two stores share a
            // Value, because keys admits only the first.
            Array.Sort(next, delegate(MatchPair left, MatchPair right)
            {
                return CompareByWordPosition(left != null ? left.Match.Value : null, right != null ? right.Match.Value : null, word);
            });
            foreach (MatchPair tmp in next) if (tmp != null && !keys.ContainsKey(tmp.Match.Value))
                {
                    keys[tmp.Match.Value] = tmp.Match.Value;
                    ret.Add(tmp.Match.OriginalString);
                    count++;
                }
        }
        ret.Sort(delegate(string left, string right)
        {
            return CompareByWordPosition(left, right, word);
        });
        return ret;
    }

    /// <summary>
    /// Iterator: nothing is searched until enumeration starts, and each enumeration searches again.
    /// Reads up to 4000 matches per store and yields only names that resolve, stopping after 10000
    /// yielded objects; duplicates are not filtered.
    /// </summary>
    public IEnumerable<object> MatchesForWord(string word)
    {
        word = word.ToLowerInvariant();
        KeyValuePair<IAssembly, IEnumerator<MatchPair>>[] enumerators = new KeyValuePair<IAssembly, IEnumerator<MatchPair>>[indexes.Count];
        int i = 0;
        foreach (KeyValuePair<IAssembly, IMatchStore> it in indexes)
        {
            if (it.Value != null)
            {
                IEnumerator<MatchPair> tmp = new PrefixSearcher(it.Value).FindBestMatches(word, 4000).GetEnumerator();
                enumerators[i++] = new KeyValuePair<IAssembly, IEnumerator<MatchPair>>(it.Key, tmp);
            }
        }
        const int maxDistance = 10000;
        int distance = 0;
        while (distance < maxDistance)
        {
            bool moved = false;
            for (i = 0; i < enumerators.Length; i++) if (enumerators[i].Value != null)
                {
                    if (enumerators[i].Value.MoveNext())
                    {
                        moved = true;
                        object match = ResolveComboName(enumerators[i].Key, enumerators[i].Value.Current.BestMatch.OriginalString);
                        if (match != null)
                        {
                            yield return match;
                            // Only yielded objects count toward the limit, so names that fail to
                            // resolve don't use it up.
                            distance++;
                        }
                    }
                    else enumerators[i] = new KeyValuePair<IAssembly, IEnumerator<MatchPair>>(null, null);
                }
            if (!moved) break;
        }
    }

    public IEnumerable<string> SuggestionsForPhrase(string phrase)
    {
        if (string.IsNullOrEmpty(phrase)) return new string[0];
        bool addDot = false;
        // A trailing dot asks for the segment after the phrase; only one dot is removed. A single
        // word without it falls back to word suggestions.
        if (phrase.Length > 0 && phrase[phrase.Length - 1] == '.') {phrase = phrase.Substring(0, phrase.Length-1); addDot = true;}
        if (string.IsNullOrEmpty(phrase)) return new string[0];
        string[] words = phrase.Split('.');
        if (words.Length < 2 && !addDot) return SuggestionsForWord(phrase);
        string filterString = words[words.Length - 1];
        // When the last segment is under three characters, the pick becomes the last segment at
        // least as long as the current pick; for "ab.cd.e" it moves "e" → "ab" → "cd".
        if (filterString.Length < 3) foreach (string tmp in words) if (tmp.Length >= filterString.Length) filterString = tmp;
        return SuggestionsForPhraseCore(phrase, filterString, addDot);
    }

    public IEnumerable<object> MatchesForPhrase(string phrase)
    {
        if (string.IsNullOrEmpty(phrase)) return new object[0];
        while (phrase.Length > 0 && phrase[phrase.Length - 1] == '.') phrase = phrase.Substring(0, phrase.Length - 1);
        if (string.IsNullOrEmpty(phrase)) return new object[0];
        string[] words = phrase.Split('.');
        if (words.Length < 2) return MatchesForWord(phrase);
        string filterString = words[words.Length - 1];
        if (filterString.Length < 3) foreach (string tmp in words) if (tmp.Length >= filterString.Length) filterString = tmp;
        return MatchesForPhraseCore(phrase, filterString);
    }

    /// <summary>
    /// Reads up to 8000 matches per store for the filter segment, yields resolved objects until
    /// 4000 are yielded, and skips unresolvable names.
    /// </summary>
    private IEnumerable<object> MatchesForPhraseCore(string phrase, string filterString)
    {
        phrase = phrase.ToLowerInvariant();
        filterString = filterString.ToLowerInvariant();
        KeyValuePair<IAssembly, IEnumerator<MatchPair>>[] enumerators = new KeyValuePair<IAssembly, IEnumerator<MatchPair>>[indexes.Count];
        int i = 0;
        foreach (KeyValuePair<IAssembly, IMatchStore> it in indexes)
        {
            if (it.Value != null)
            {
                IEnumerator<MatchPair> tmp = new PrefixSearcher(it.Value).FindBestMatches(filterString, 8000).GetEnumerator();
                enumerators[i++] = new KeyValuePair<IAssembly, IEnumerator<MatchPair>>(it.Key, tmp);
            }
        }
        const int maxDistance = 4000;
        int distance = 0;
        while (distance < maxDistance)
        {
            bool moved = false;
            for (i = 0; i < enumerators.Length; i++) if (enumerators[i].Value != null)
                {
                    if (enumerators[i].Value.MoveNext())
                    {
                        moved = true;
                        MatchPair name = enumerators[i].Value.Current;
                        // The filter segment alone can match names that lack the other segments,
                        // so the whole lowercased phrase must appear in the name.
                        if (name.BestMatch.Value.Contains(phrase))
                        {
                            object match = ResolveComboName(enumerators[i].Key, name.BestMatch.OriginalString);
                            if (match != null)
                            {
                                yield return match;
                                distance++;
                            }
                        }
                    }
                    else enumerators[i] = new KeyValuePair<IAssembly, IEnumerator<MatchPair>>(null, null);
                }
            if (!moved) break;
        }
    }

    /// <summary>
    /// Completes the phrase up to the end of the segment it ends in, using up to 100 matches per
    /// store.
    /// </summary>
    private IEnumerable<string> SuggestionsForPhraseCore(string phrase, string filterString, bool addDot)
    {
        phrase = phrase.ToLowerInvariant();
        if (addDot) phrase += ".";
        filterString = filterString.ToLowerInvariant();
        KeyValuePair<IAssembly, IEnumerator<MatchPair>>[] enumerators = new KeyValuePair<IAssembly, IEnumerator<MatchPair>>[indexes.Count];
        int i = 0;
        foreach (KeyValuePair<IAssembly, IMatchStore> it in indexes)
        {
            if (it.Value != null)
            {
                IEnumerator<MatchPair> enumerator = new PrefixSearcher(it.Value).FindBestMatches(filterString, 100).GetEnumerator();
                enumerators[i++] = new KeyValuePair<IAssembly, IEnumerator<MatchPair>>(it.Key, enumerator);
            }
        }
        List<string> ret = new List<string>();
        Dictionary<string, string> lookup = new Dictionary<string, string>();
        int count = 0;
        // count includes duplicates and is checked once per round, so 20 limits matches examined,
        // not distinct suggestions.
        while (count < 20)
        {
            bool moved = false;
            i = 0;
            for (; i < enumerators.Length; i++) if (enumerators[i].Value != null)
                {
                    if (enumerators[i].Value.MoveNext())
                    {
                        moved = true;
                        MatchPair name = enumerators[i].Value.Current;

                        int lastDotI = name.BestMatch.Value.IndexOf(phrase);
                        // A position below 3 means the phrase is absent (-1) or overlaps the
                        // three-character kind prefix.
                        if (lastDotI < 3) continue;
                        
                        object cls = ResolveComboName(enumerators[i].Key, name.BestMatch.OriginalString);
                        if (cls == null) continue;
                        
                        string addString = name.BestMatch.Value;
                        int addLength = addString.Length;
                        // Ends the suggestion at the next dot after the phrase. For Value
                        // "_c:system.collections.generic" and phrase "system.coll", the phrase
                        // starts at 3, scanning starts at 14, the dot at 21 ends it, giving
                        // "system.collections".
                        for (int j = lastDotI + phrase.Length + (addDot ? 1 : 0); j < addString.Length; j++) if (addString[j] == '.')
                            {
                                addLength = j;
                                break;
                            }
                        addString = addString.Substring(lastDotI, addLength - lastDotI);
                        if (!lookup.ContainsKey(addString))
                        {
                            lookup[addString] = addString;
                            // The same positions are cut from OriginalString to keep its casing,
                            // while lookup deduplicates on the piece cut from Value.
                            ret.Add(name.BestMatch.OriginalString.Substring(lastDotI, addLength - lastDotI));
                        }
                        count++;
                    }
                    else enumerators[i] = new KeyValuePair<IAssembly, IEnumerator<MatchPair>>(null, null);
                }
            if (!moved) break;
        }
        ret.Sort(delegate(string left, string right)
        {
            return CompareByWordPosition(left, right, phrase);
        });
        return ret;
    }
}
