/*
 * Loads the sample assembly into an engine session, analyses one method of Flows at a time under
 * chosen null-reference and invalid-cast options, and looks up the reported paths by exception
 * class. The cases cover direct throws, exceptions passed up from callees, catch filtering by
 * type, rethrows through finally, virtual calls, and the two detection options.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Samples.Analysis;

namespace ZalriLio.Exceptions.Engine.Tests
{
    public class AnalysisTests
    {
        /// <summary>
        /// The options are set before the calculation, so each call analyses under its own
        /// settings; the method is picked by name through the class indexer.
        /// </summary>
        private static IThrownExceptions Analyse(string methodName, bool detectNullReferences, bool detectInvalidCasts)
        {
            using (IEngineSession session = EngineFactory.CreateSession())
            {
                session.LoadAssemblyFromFile(typeof(Flows).Assembly.Location);
                session.AnalysisOptions.DetectNullReferenceExceptions = detectNullReferences;
                session.AnalysisOptions.DetectInvalidCastExceptions = detectInvalidCasts;
                IClass flows = session.GetClassWithFullName(typeof(Flows).FullName);
                return session.CalculateExceptionsThrownByMethod(flows[methodName]);
            }
        }

        /// <summary>
        /// Matches by full name because the engine's classes are not System.Type; returns the first
        /// match, or null when that exception is not reported.
        /// </summary>
        private static IExceptionPath PathOf(IThrownExceptions thrown, Type exceptionType)
        {
            foreach (IExceptionPath path in thrown.Exceptions)
            {
                if (path.ExceptionClass.FullName == exceptionType.FullName)
                {
                    return path;
                }
            }
            return null;
        }

        /// <summary>
        /// A direct throw has an exact class, a non-negative IL offset, and no next call because it
        /// starts in the method itself.
        /// </summary>
        [Fact]
        public void AThrowGivesItsExceptionAndWhereItIsThrown()
        {
            IExceptionPath path = PathOf(Analyse("Throws", true, true), typeof(Fault));

            Assert.NotNull(path);
            Assert.True(path.ExactClass);
            Assert.Equal("Throws", path.Method.Name);
            Assert.True(path.Offset >= 0);
            Assert.Empty(path.NextCall);
        }

        /// <summary>
        /// The caller's path holds one next call, which leads to Throws and the same exception
        /// class.
        /// </summary>
        [Fact]
        public void ACalleesExceptionComesThroughTheCall()
        {
            IExceptionPath path = PathOf(Analyse("CallsThrower", true, true), typeof(Fault));

            Assert.NotNull(path);
            Assert.Equal("CallsThrower", path.Method.Name);
            List<IExceptionPath> next = new List<IExceptionPath>(path.NextCall);
            Assert.Single(next);
            Assert.Equal("Throws", next[0].Method.Name);
            Assert.Equal(typeof(Fault).FullName, next[0].ExceptionClass.FullName);
        }

        /// <summary>
        /// A catch of the base type removes both the base and the subclass from what the method
        /// throws.
        /// </summary>
        [Fact]
        public void ABaseTypeCatchFiltersASubclass()
        {
            IThrownExceptions thrown = Analyse("CatchesBaseType", true, true);

            Assert.Null(PathOf(thrown, typeof(MinorFault)));
            Assert.Null(PathOf(thrown, typeof(Fault)));
        }

        [Fact]
        public void ASubclassCatchLetsTheBaseTypeThrough()
        {
            Assert.NotNull(PathOf(Analyse("CatchesSubclassOnly", true, true), typeof(Fault)));
        }

        [Fact]
        public void ARethrowLeavesThroughTheFinallyBlock()
        {
            Assert.NotNull(PathOf(Analyse("RethrowsThroughFinally", true, true), typeof(Fault)));
        }

        /// <summary>
        /// ReadsField reports a null reference only with detection on; ReadsFieldAfterCheck reports
        /// none even with it on.
        /// </summary>
        [Fact]
        public void NullReferencesAreFoundOnlyWhenTheOptionsAskForThem()
        {
            Assert.NotNull(PathOf(Analyse("ReadsField", true, true), typeof(NullReferenceException)));
            Assert.Null(PathOf(Analyse("ReadsField", false, true), typeof(NullReferenceException)));
            Assert.Null(PathOf(Analyse("ReadsFieldAfterCheck", true, true), typeof(NullReferenceException)));
        }

        /// <summary>
        /// The coin turnstile call reports no InvalidOperationException, while a call on any
        /// turnstile does.
        /// </summary>
        [Fact]
        public void AVirtualCallReachesTheImplementationsTheObjectCanHave()
        {
            Assert.Null(PathOf(Analyse("TurnsACoinTurnstile", true, true), typeof(InvalidOperationException)));
            Assert.NotNull(PathOf(Analyse("TurnsAnyTurnstile", true, true), typeof(InvalidOperationException)));
        }

        /// <summary>
        /// InvalidCastException is reported only while DetectInvalidCastExceptions is on.
        /// </summary>
        [Fact]
        public void InvalidCastsAreFoundOnlyWhenTheOptionsAskForThem()
        {
            Assert.NotNull(PathOf(Analyse("Casts", true, true), typeof(InvalidCastException)));
            Assert.Null(PathOf(Analyse("Casts", true, false), typeof(InvalidCastException)));
        }
    }
}
