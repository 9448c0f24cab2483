/*
 * Hands key-code messages and gait controller updates from any thread to Unity's main thread
 * through two lock-guarded queues. JSON key-code messages are parsed and queued by
 * QueueKeyCodeMessage, and controller updates are queued by a listener registered in OnEnable.
 * Each Update drains both queues and raises the matching events. While a therapy session is
 * ongoing, each new gait cycle also adds a tick record to the manager's temporary session.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.Events;
using WebSocketSharp;

[RequireComponent(typeof(Manager))]
public class ServerMessageHandler : MonoBehaviour
{
    private WebSocket ws;

    public delegate void OnKeyCodeMessageReceiveHandler(string serverMsg);

    public event OnKeyCodeMessageReceiveHandler OnKeyCodeMessageReceive;

    public delegate void OnGameControllerUpdateMainThreadHandler(RGaitController gameCtrl);

    public event OnGameControllerUpdateMainThreadHandler OnGameControllerUpdateMainThread;
    
    /// <summary>
    /// Set by the first instance to enable; any later instance destroys itself.
    /// </summary>
    public static ServerMessageHandler Instance { get; protected set; }

    private object keyCodeQueueLock = new object();
    private Queue<string> keyCodeQueue = new Queue<string>();

    private object gameControllerQueueLock = new object();
    private Queue<RGaitController> gameControllerQueue = new Queue<RGaitController>();

    private void OnEnable()
    {
        // A duplicate destroys its GameObject and returns before adding any listeners, so only the
        // singleton receives controller callbacks.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else if (Instance == null)
        {
            Instance = this;
        }
        
        // Needs Manager.Instance and its rgController to exist by the time this component enables.
        Manager.Instance.rgController.OnControllerUpdated.AddListener(QueueGameCtrlForMainThread);
        Manager.Instance.rgController.OnNewCycle.AddListener(AddSessionTickDataToTempSession);
    }

    private void QueueGameCtrlForMainThread(RGaitController gameCtrl)
    {
        // GetNextGameController drains this queue under the same lock, so enqueueing and draining
        // never interleave.
        lock (gameControllerQueueLock)
        {
            gameControllerQueue.Enqueue(gameCtrl);
        }
    }

    public void QueueKeyCodeMessage(string msg)
    {
        lock (keyCodeQueueLock)
        {
            // The error handler logs the problem and marks it handled, so malformed JSON gives a
            // warning instead of an exception from this method.
            var settings = new JsonSerializerSettings
            {
                Error = (sender, args) =>
                {
                    Debug.LogWarning(args.ErrorContext.Error.Message);
                    args.ErrorContext.Handled = true;
                }
            };
            // A failed parse yields a null result, and the null-conditional access turns that into
            // a null key code. Such messages are dropped.
            string keyCode = JsonConvert.DeserializeObject<SaveLoadManager.ExportableKeyCode?>(msg, settings)?.KeyCodeID;
            if (keyCode != null)
            {
                keyCodeQueue.Enqueue(keyCode);
            }
        }
    }

    void Update()
    {
        // Key codes are dispatched before controller updates in each frame.
        GetNextKeyCodeMessage();
        GetNextGameController();
    }

    private void GetNextKeyCodeMessage()
    {
        lock (keyCodeQueueLock)
        {
            if (keyCodeQueue.Count > 0)
            {
                // Every pending item is dispatched in one frame, and handlers run while the lock
                // is held. Because C# locks are reentrant, a handler on this thread that queues a
                // message sees it dispatched in the same loop.
                while (keyCodeQueue.Count > 0)
                {
                    string keyCode = keyCodeQueue.Dequeue();
                    OnKeyCodeMessageReceive?.Invoke(keyCode);
                }
            }
        }
    }

    private void GetNextGameController()
    {
        lock (gameControllerQueueLock)
        {
            if (gameControllerQueue.Count > 0)
            {
                while (gameControllerQueue.Count > 0)
                {
                    RGaitController gameCtrl = gameControllerQueue.Dequeue();
                    OnGameControllerUpdateMainThread?.Invoke(gameCtrl);
                }
            }
        }
    }

    /// <summary> 
    /// Last experiment assessment parameters as sessionTickData 
    /// </summary> 
    private void AddSessionTickDataToTempSession(RGaitController rgController)
    {
        // Ticks are recorded only while the session state is Ongoing; other cycles are ignored.
        if (Manager.Instance.TherapySessionState == TherapySessionState.Ongoing) {

            Session.SessionTickData sessionTickData = default(Session.SessionTickData);
  
            sessionTickData.TimeOfRecord = rgController.TimePP.dateTime;
            sessionTickData.TrackDistance = Manager.Instance.TrackingParameters.TherapyDistance;
            sessionTickData.NumberOfSteps = Manager.Instance.TrackingParameters.TherapySteps;
            // The rating cycle values are multiplied by 100 to store them as percentages.
            sessionTickData.WeightSupport = rgController.RatingSystem.DeLoadRating.CycleValue * 100;
            sessionTickData.SpeedSteps = rgController.RatingSystem.CadenceCalculator.CycleValue;

            FootRating left = rgController.RatingSystem.LeftFootRating;
            FootRating right = rgController.RatingSystem.RightFootRating;
            // The total is the mean of the left and right stance-weight cycle values, scaled the
            // same way.
            sessionTickData.TotalLegActivity = (left.stanceWeightRating.CycleValue + right.stanceWeightRating.CycleValue) / 2 * 100;
            sessionTickData.LeftLegActivity = left.stanceWeightRating.CycleValue * 100;
            sessionTickData.RightLegActivity = right.stanceWeightRating.CycleValue * 100;

            Manager.Instance.TempSession.SessionTickDataList.Add(sessionTickData);
        }
    }
    
    
}
