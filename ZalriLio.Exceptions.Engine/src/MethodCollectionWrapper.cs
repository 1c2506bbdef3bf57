/*
 * Exposes a sequence of method references as a read-only collection of IClassMethod, keeping only
 * the elements that actually are IClassMethod. Counting, lookup, copying and every enumerator step
 * lock an object supplied by the caller, so the shared sequence is read one step at a time by all
 * code using that lock. Members that would change the collection throw NotSupportedException.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using ZalriLio.Exceptions.Engine;

sealed class MethodCollectionWrapper : ICollection<IClassMethod>
{
    private readonly IEnumerable<IMethodReference> _methods;
    /// <summary>
    /// -1 means not counted yet; the first Count call fills it, and later calls return this cached
    /// value even if the underlying sequence has since changed.
    /// </summary>
    private int _count = -1;
    /// <summary>
    /// The lock is re-entrant, so Contains, CopyTo and Count can enumerate while they already hold
    /// it; each enumerator step takes it again.
    /// </summary>
    private readonly object @syncObject;

    public MethodCollectionWrapper(IEnumerable<IMethodReference> methods, object sync)
    {
        _methods = methods;
        @syncObject = sync;
    }

    #region ICollection<IClassMethod> Members

    public void Add(IClassMethod item)
    {
        throw new NotSupportedException();
    }

    public void Clear()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Linear scan calling each method's Equals, stopping at the first match.
    /// </summary>
    public bool Contains(IClassMethod item)
    {
        lock (@syncObject)
        {
            foreach (IClassMethod meth in this)
            {
                if (meth.Equals(item))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The array needs room for every yielded method from arrayIndex on; otherwise an
    /// IndexOutOfRangeException is thrown after the earlier slots have been written.
    /// </summary>
    public void CopyTo(IClassMethod[] array, int arrayIndex)
    {
        lock (@syncObject)
        {
            foreach (IClassMethod meth in this)
            {
                array[arrayIndex++] = meth;
            }
        }
    }

    public int Count
    {
        get
        {
            int count;

            lock (@syncObject)
            {
                // Example: references [A, r, B], where only A and B are IClassMethod, give a count
                // of 2.
                if (_count < 0)
                {
                    _count = 0;
                    foreach (IClassMethod method in this)
                    {
                        _count++;
                    }
                }
                count = _count;
            }

            return count;
        }
    }

    public bool IsReadOnly
    {
        get
        {
            return true;
        }
    }

    public bool Remove(IClassMethod item)
    {
        throw new NotSupportedException();
    }

    #endregion

    #region IEnumerable<IClassMethod> Members

    IEnumerator<IClassMethod> IEnumerable<IClassMethod>.GetEnumerator()
    {
        return new SynchronizedMethodEnumerator(_methods, @syncObject);
    }

    #endregion

    #region IEnumerable Members

    public IEnumerator GetEnumerator()
    {
        return new SynchronizedMethodEnumerator(_methods, @syncObject);
    }

    #endregion

    #region internal enumerator implementation
    /// <summary>
    /// Wraps one enumerator over the references, created when the wrapper is enumerated, and
    /// filters and locks each step.
    /// </summary>
    private class SynchronizedMethodEnumerator : IEnumerator<IClassMethod>
    {
        private readonly IEnumerator<IMethodReference> _enumerator;
        private readonly object _syncObject;

        public SynchronizedMethodEnumerator(IEnumerable<IMethodReference> methods, object sync)
        {
            _enumerator = methods.GetEnumerator();
            _syncObject = sync;
        }

        #region IEnumerator<IClassMethod> Members

        public IClassMethod Current
        {
            get
            {
                IClassMethod method;
                lock (_syncObject)
                {
                    method = (IClassMethod)_enumerator.Current;
                }
                return method;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            _enumerator.Dispose();
        }

        #endregion

        #region IEnumerator Members

        /// <summary>
        /// Skips every element that is not an IClassMethod, so after a true result Current can
        /// always be cast; returns false once the sequence is exhausted.
        /// </summary>
        public bool MoveNext()
        {
            bool move;
            lock (_syncObject)
            {
                move = _enumerator.MoveNext();
                while(move && !(_enumerator.Current is IClassMethod))
                {
                    move = _enumerator.MoveNext();
                }
            }

            return move;
        }

        public void Reset()
        {
            lock (_syncObject)
            {
                _enumerator.Reset();
            }
        }

        object IEnumerator.Current
        {
            get
            {
                object method;
                lock (_syncObject)
                {
                    method = (IClassMethod)_enumerator.Current;
                }
                return method;
            }
        }

        #endregion
    }
    #endregion
}
