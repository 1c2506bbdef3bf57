/*
 * Lets callers read an exception path while holding the lock of an AsyncEngineSession. Each member
 * takes the lock, reads from the wrapped path and unlocks in a finally block, so the lock is
 * released even when the inner path throws. NextCall wraps every child in a new
 * LockedExceptionPath on the same session, so the whole call tree is read under that lock.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Exceptions.Engine;
using System.Collections.ObjectModel;

internal sealed class LockedExceptionPath : IExceptionPath
{
    private readonly AsyncEngineSession session;
    private readonly IExceptionPath inner;

    public LockedExceptionPath(AsyncEngineSession session, IExceptionPath source)
    {
        if (session == null) throw new ArgumentNullException("session");
        if (source == null) throw new ArgumentNullException("source");
        this.session = session;
        this.inner = source;
    }

    /// <summary>
    /// ExceptionClass and Method return the inner objects as they are; only paths are wrapped.
    /// </summary>
    public IClass ExceptionClass
    {
        get
        {
            session.LockSession();
            try
            {
                return inner.ExceptionClass;
            }
            finally
            {
                session.UnlockSession();
            }
        }
    }

    public bool ExactClass
    {
        get
        {
            session.LockSession();
            try
            {
                return inner.ExactClass;
            }
            finally
            {
                session.UnlockSession();
            }
        }
    }

    public IClassMethod Method
    {
        get
        {
            session.LockSession();
            try
            {
                return inner.Method;
            }
            finally
            {
                session.UnlockSession();
            }
        }
    }

    public int Offset
    {
        get
        {
            session.LockSession();
            try
            {
                return inner.Offset;
            }
            finally
            {
                session.UnlockSession();
            }
        }
    }

    /// <summary>
    /// Children are copied while locked and returned as a read-only snapshot, so enumerating the
    /// snapshot takes no lock. A null child set comes back as null, and the finally block still
    /// unlocks.
    /// </summary>
    public IEnumerable<IExceptionPath> NextCall
    {
        get
        {
            List<IExceptionPath> data = new List<IExceptionPath>();
            session.LockSession();
            try
            {
                IEnumerable<IExceptionPath> source = inner.NextCall;
                if (source == null) return null;
                foreach (IExceptionPath item in source) data.Add(new LockedExceptionPath(session, item));
            }
            finally 
            {
                session.UnlockSession(); 
            }
            return new ReadOnlyCollection<IExceptionPath>(data);
        }
    }

    public override string ToString()
    {
        session.LockSession();
        try
        {
            return inner.ToString();
        }
        finally
        {
            session.UnlockSession();
        }
    }
}
