/*
 * Lets any thread queue actions that run on the Unity main thread. Exec enqueues under a lock on
 * the queue, and Update drains it each frame. Update dequeues under the lock but invokes outside
 * it, so an action may call Exec, and the action it queues runs in the same frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainThreadExecManager : MonoBehaviour
{
    public static MainThreadExecManager Instance { get; private set; }

    private Queue<Action> ExecuteOnMainThread = new Queue<Action>();

    /// <summary>
    /// The first instance persists across scenes; later copies destroy themselves.
    /// </summary>
    protected virtual void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    protected virtual void OnDestroy()
    {
        if (Instance == gameObject)
        {
            Instance = null;
        }
    }

    public void Exec(System.Action action)
    {
        lock (ExecuteOnMainThread)
        {
            ExecuteOnMainThread.Enqueue(action);
        }
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (ExecuteOnMainThread)
            {
                if (ExecuteOnMainThread.Count == 0)
                {
                    break;
                }
                action = ExecuteOnMainThread.Dequeue();
            }
            // An exception here ends this frame's drain, and the remaining actions wait for the
            // next Update.
            action.Invoke();
        }
    }
}
