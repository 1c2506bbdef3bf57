/// <summary>
/// Loads the engine's cache while holding the session lock.
/// </summary>
internal sealed class CacheLoadTask : AsyncTask
{
    public CacheLoadTask(AsyncEngineSession session)
        : base(session)
    {
    }

    public override object Result
    {
        get { return null; }
    }

    public override void PerformTask()
    {
        GetSession().LockSession();
        try
        {
            GetSession().GetEngine().LoadCache();
        }
        finally
        {
            GetSession().UnlockSession();
        }
    }
}
