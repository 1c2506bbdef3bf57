/*
 * Checks that a session's searcher, once the index exists, suggests a loaded class from a prefix
 * and finds a class and a method by word, the class also in lower case.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Samples.Search;

namespace ZalriLio.Exceptions.Engine.Tests
{
    public class SearchTests
    {
        /// <summary>
        /// Returns the first match of type T, or null; matches of other kinds are skipped.
        /// </summary>
        private static T FirstMatch<T>(ISessionSearcher searcher, string word) where T : class
        {
            foreach (object match in searcher.MatchesForWord(word))
            {
                T found = match as T;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        [Fact]
        public void SessionSearcherSuggestsAndFindsALoadedClassAndMethod()
        {
            IEngineSession session = EngineFactory.CreateSession();
            try
            {
                session.LoadAssemblyFromFile(typeof(QuokkaLedger).Assembly.Location);

                // The index is built on the session's own thread; the searcher uses it once saved.
                ISessionSearcher searcher = null;
                List<string> suggestions = new List<string>();
                // Polls up to 600 times at 100 ms, about a minute, taking a new searcher each time
                // until suggestions appear.
                for (int i = 0; i < 600 && suggestions.Count == 0; i++)
                {
                    searcher = session.GetSessionSearcher();
                    suggestions.AddRange(searcher.SuggestionsForWord("QuokkaLed"));
                    if (suggestions.Count == 0)
                    {
                        Thread.Sleep(100);
                    }
                }

                Assert.Contains("QuokkaLedger", suggestions);
                // A lower-case query still finds the class.
                IClass found = FirstMatch<IClass>(searcher, "quokkaledger");
                Assert.NotNull(found);
                Assert.Equal(typeof(QuokkaLedger).FullName, found.FullName);
                // A prefix of the method name is enough to find the method.
                IClassMethod method = FirstMatch<IClassMethod>(searcher, "ReconcileQ");
                Assert.NotNull(method);
                Assert.Equal("ReconcileQuokkas", method.Name);
            }
            finally
            {
                session.Dispose();
            }
        }
    }
}
