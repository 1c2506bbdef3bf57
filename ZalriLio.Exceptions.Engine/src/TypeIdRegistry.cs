/*
 * Gives each distinct IType a sequential 32-bit id and later removes types in the background.
 * GetOrAssignId and every read or write of the id table run under idLock. ScheduleCleanup hands an
 * owner to a thread-pool worker that gathers every registered type with that owner and passes each
 * one to EnqueueForRemoval. EnqueueForRemoval queues the type and starts a draining worker only
 * when none is marked as running through removalScheduled.
 */
using System;
using System.Collections.Generic;

internal sealed class TypeIdRegistry
{
    private static readonly Dictionary<IType, UInt32> typeIds = new Dictionary<IType, UInt32>();
    private static readonly Dictionary<UInt32, IEnumerable<IType>> typesById = new Dictionary<UInt32,IEnumerable<IType>>();
    /// <summary>
    /// The value is only ever incremented, so an id freed by removal is not given out again by
    /// GetOrAssignId.
    /// </summary>
    private static UInt32 nextId = 0;
    private static readonly Object idLock = new Object();

    private
    TypeIdRegistry()
    {
    }

    public
    static
    UInt32
    GetOrAssignId(
        IType type
        )
    {

        UInt32 value;

        lock ( idLock )
        {
            if ( !typeIds.TryGetValue( type, out value ) )
            {
                // On a type's first request, nextId is stored and returned, then advanced: the
                // first type gets 0, the next gets 1.
                typeIds[type] = value = nextId++;
            }
        }

        return value;
    }

    private static bool removalScheduled = false;
    private static readonly Object removalLock = new Object();
    private static readonly Queue<IType> removalQueue = new Queue<IType>();

    public static void ScheduleCleanup(object owner)
    {
        if (owner == null) {
            throw new ArgumentNullException("owner");
        }
        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(CollectOwnedTypes), owner);
    }

    private static void CollectOwnedTypes(object owner)
    {
        List<IType> types = new List<IType>();
        // Matching types are copied into a list under idLock, then enqueued after that lock is
        // released.
        lock (idLock) {
            foreach (IType other in typeIds.Keys) {
                if (other.Owner != null && other.Owner.Equals(owner)) {
                    types.Add(other);
                }
            }
        }
        foreach (IType type in types) {
            EnqueueForRemoval(type);
        }
    }

    public static void EnqueueForRemoval(IType type)
    {
        lock (removalLock)
        {
            // Only a caller that finds the flag clear starts a worker. Later callers just add to
            // the queue that the running worker drains.
            if (!removalScheduled) {
                removalScheduled = true;
                System.Threading.ThreadPool.QueueUserWorkItem(ProcessRemovalQueue);
            }
            lock (idLock) {
                removalQueue.Enqueue(type);
            }
        }
    }

    private static void ProcessRemovalQueue(object state)
    {
        for (; ; )
        {
            IType removeMe;
            lock (removalLock)
            {
                // The flag is cleared under removalLock in the same step that finds the queue
                // empty. A concurrent enqueue therefore either lands before this check and gets
                // drained, or finds the flag clear and starts a new worker.
                if (removalQueue.Count == 0)
                {
                    removalScheduled = false;
                    break;
                }
                removeMe = removalQueue.Dequeue();
            }
            // removalLock has already been released here, so this method never holds both locks at
            // once.
            lock (idLock)
            {
                if (typeIds.ContainsKey(removeMe))
                {
                    if (typesById.ContainsKey(typeIds[removeMe]))
                    {
                        typesById.Remove(typeIds[removeMe]);
                    }
                    typeIds.Remove(removeMe);
                }
            }
        }
    }
}
