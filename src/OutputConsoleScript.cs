/*
 * Mirrors Unity log output into the Text component on the same object, keeping one instance alive
 * across scene loads. QueueMessage lets any thread add a string to a static queue. FixedUpdate
 * drains that queue through Debug.Log, which in turn reaches LogMessage through the
 * logMessageReceived callback. Messages logged before Start has found the Text component are
 * dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class OutputConsoleScript : MonoBehaviour
{
    public static OutputConsoleScript Instance;
    private Text textMesh;
    void Awake()
    {
        // A second instance destroys its whole parent object, so the first instance and its parent
        // stay the ones in use.
        if(Instance != null && Instance != this)
        {
            Destroy(transform.parent.gameObject);
        }

        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        // The parent is what survives scene loads, matching the parent that a duplicate destroys.
        DontDestroyOnLoad(this.gameObject.transform.parent);
        //don't implement any console output before we get the textMesh 
        if (textMesh == null)
        {
            textMesh = gameObject.GetComponent<Text>();
        }
    }

    void OnEnable()
    {
        Application.logMessageReceived += LogMessage;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= LogMessage;

    }

    public void LogMessage(string message, string stackTrace, LogType type)
    {
        if (textMesh == null)
        {
            return;
        }
        // The text never grows far past 300 characters: once it is longer, the next message
        // replaces it all, leaving just that message and a newline.
        if (textMesh.text.Length > 300)
        {
            textMesh.text = message + "\n";
        }
        else
        {
            textMesh.text += message + "\n";
        }
    }


    public static Queue<string> messageQueue = new Queue<string>();

    /// <summary>
    /// QueueMessage and the drain take this same lock, so enqueuing from another thread cannot
    /// collide with the main-thread dequeue.
    /// </summary>
    static object messageQueueLock = new object();



    public static void QueueMessage(string msg)
    {
        lock (messageQueueLock)
        {
            messageQueue.Enqueue(msg);
        }
    }

    private void FixedUpdate()
    {
        GetNextKeyCodeMessage();
    }

    /// <summary>
    /// Get the next mMessage  from the queue that has keyboard events
    /// </summary>
    private void GetNextKeyCodeMessage()
    {
        lock (messageQueueLock)
        {
            if (messageQueue.Count > 0)
            {
                // All queued messages are logged in one pass, in the order they were queued, while
                // the lock is held.
                while (messageQueue.Count > 0)
                    Debug.Log(messageQueue.Dequeue());
            }
        }
    }
}
