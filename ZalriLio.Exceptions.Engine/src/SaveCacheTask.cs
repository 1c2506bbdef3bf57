/*
 * Saves the engine's cache while holding the session lock, releasing it even if saving throws; the
 * task has no result.
 */
using ZalriLio.Exceptions.Engine;

internal sealed class SaveCacheTask : AsyncTask
{
    public SaveCacheTask(AsyncEngineSession session) : base(session)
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
            GetSession().GetEngine().SaveCache();
        }
        finally
        {
            GetSession().UnlockSession();
        }
    }
}
