// Stand-in for the third-party UnityMainThreadDispatcher script: other threads queue actions, and the
// dispatcher in the scene runs them on the main thread in its Update, in the order they came.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher instance;
    private readonly Queue<Action> executionQueue = new Queue<Action>();

    /// <summary>
    /// Once a dispatcher has been in the scene it stays reachable, so threads that outlive it queue
    /// into it instead of failing.
    /// </summary>
    public static bool Exists()
    {
        return !(instance is null);
    }

    public static UnityMainThreadDispatcher Instance()
    {
        if (!Exists())
        {
            throw new Exception("UnityMainThreadDispatcher could not find the UnityMainThreadDispatcher object. Please add it to the scene.");
        }
        return instance;
    }

    public void Enqueue(Action action)
    {
        lock (executionQueue)
        {
            executionQueue.Enqueue(action);
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void Update()
    {
        Action[] actions;
        lock (executionQueue)
        {
            actions = executionQueue.ToArray();
            executionQueue.Clear();
        }
        foreach (Action action in actions)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
