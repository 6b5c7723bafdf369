/*
 * Lets any thread queue work that this singleton's update runs, at most one task per call, through
 * a static queue guarded by a lock.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class Perform : SingletonBase<Perform>
{
    static Transform parentTransform;
    static Queue<Task> TaskQueue = new Queue<Task>();
    static object _queueLock = new object();

    protected override void OnUpdate()
    {
        base.OnUpdate();

        lock (_queueLock)
        {
            if (TaskQueue.Count > 0)
            {
                // The task runs while the lock is held, so threads that enqueue wait for it to
                // finish. An enqueue from the same thread still succeeds because C# locks are
                // re-entrant.
                TaskQueue.Dequeue().Invoke();
            }
        }
    }

    public static void OnMainThread(Task newTask)
    {
        lock (_queueLock)
        {
            // Once 100 tasks are waiting, further tasks are silently dropped.
            if (TaskQueue.Count < 100)
            {
                TaskQueue.Enqueue(newTask);
            }
        }
    }

    public void UseThread(System.Action action)
    {
        OnMainThread(new Task(action.Invoke));
    }

    public void UseThread()
    {
        OnMainThread(new Task(delegate
        {
        }));
    }
}
