/*
 * Lets callers read a method's thrown exceptions under the AsyncEngineSession lock, which is
 * released in finally. Exceptions wraps each path in a LockedExceptionPath on the same session
 * while locked. It returns a read-only list, or null when the inner set is null.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Exceptions.Engine;
using System.Collections.ObjectModel;

internal sealed class LockedThrownExceptions : IThrownExceptions
{
    private readonly AsyncEngineSession session;
    private readonly IThrownExceptions inner;

    public LockedThrownExceptions(AsyncEngineSession session, IThrownExceptions source)
    {
        if (session == null) throw new ArgumentNullException("session");
        if (source == null) throw new ArgumentNullException("source");
        this.session = session;
        this.inner = source;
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

    public IEnumerable<IExceptionPath> Exceptions
    {
        get
        {
            session.LockSession();
            try
            {
                IEnumerable<IExceptionPath> source = inner.Exceptions;
                // Returning from inside try still runs finally, so the lock is released before
                // null reaches the caller.
                if (source == null) return null;
                List<IExceptionPath> data = new List<IExceptionPath>();
                foreach (IExceptionPath item in source) data.Add(new LockedExceptionPath(session, item));
                return new ReadOnlyCollection<IExceptionPath>(data);
            }
            finally
            {
                session.UnlockSession();
            }
        }
    }
}
