/*
 * Methods the analysis tests analyse: a throw, a call of a thrower, catch blocks of the type, of a
 * base type and of a subclass, a rethrow and a finally, a field read through a parameter (with and
 * without a null check), a cast, and interface calls on a known and on any turnstile.
 */
using System;
using ZalriLio.Samples.Loading;

namespace ZalriLio.Samples.Analysis
{
    public class Fault : Exception
    {
    }

    public class MinorFault : Fault
    {
    }

    public class Flows
    {
        public int Count;

        public static void Throws()
        {
            throw new Fault();
        }

        public static void CallsThrower()
        {
            Throws();
        }

        public static void CatchesBaseType()
        {
            try
            {
                throw new MinorFault();
            }
            catch (Fault)
            {
            }
        }

        public static void CatchesSubclassOnly()
        {
            try
            {
                Throws();
            }
            catch (MinorFault)
            {
            }
        }

        public void RethrowsThroughFinally()
        {
            try
            {
                try
                {
                    Throws();
                }
                catch (Fault)
                {
                    Count++;
                    throw;
                }
            }
            finally
            {
                Count--;
            }
        }

        public static int ReadsField(Flows flows)
        {
            return flows.Count;
        }

        public static int ReadsFieldAfterCheck(Flows flows)
        {
            if (flows == null)
            {
                return 0;
            }
            return flows.Count;
        }

        public static void TurnsACoinTurnstile()
        {
            ITurnstile turnstile = new CoinTurnstile();
            turnstile.Turn();
        }

        public static void TurnsAnyTurnstile(ITurnstile turnstile)
        {
            turnstile.Turn();
        }

        public static Flows Casts(object value)
        {
            return (Flows)value;
        }
    }
}
