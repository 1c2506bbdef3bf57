/*
 * Carries one IPortableExecutable as event data, set once in the constructor and exposed read-only
 * through Assembly.
 */
using System;
using ZalriLio.ExceptionHunter.Logic;

internal class AssemblyEventArgs : EventArgs
{
    private IPortableExecutable m_Assembly;

    internal AssemblyEventArgs(IPortableExecutable assembly)
    {
        m_Assembly = assembly;
    }

    public IPortableExecutable Assembly
    {
        get { return m_Assembly; }
    }
}
