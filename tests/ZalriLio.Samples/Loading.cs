/*
 * Types the loading tests read: an interface, a class implementing it with a throw the debug
 * information locates, and a subclass overriding the method.
 */
using System;

namespace ZalriLio.Samples.Loading
{
    public interface ITurnstile
    {
        void Turn();
    }

    public class Turnstile : ITurnstile
    {
        public virtual void Turn()
        {
            throw new InvalidOperationException("jammed");
        }
    }

    public class CoinTurnstile : Turnstile
    {
        public override void Turn()
        {
        }
    }
}
