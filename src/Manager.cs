/*
 * Keeps one persistent Manager that owns the network link, the device controller model and the
 * outgoing client message, and turns device updates into therapy-session and movement state. Awake
 * builds the RGaitController, ClientMessage and NetworkManager and wires their events to handlers
 * here, and Start schedules the first Connect. Each frame, Update runs a one-second data watchdog,
 * serializes clientMessage, retries the connection and drives the tracking reset window. Movement,
 * timer and session state feed each other through events: stopping movement pauses or finishes an
 * ongoing session, and pausing or finishing writes session totals into clientMessage.Lnk.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class Manager : MonoBehaviour
{
    /// <summary>
    /// TempSession is the session whose totals are copied into clientMessage.Lnk when a session is
    /// paused or finished.
    /// </summary>
    public  Session TempSession   = new Session();
    public  Session CurrentSession = new Session();
    public  Session LastRecordedSession = new Session();

    public List<string> AllPlayers;
    public Player TempPlayer;
    public Player CurrentPlayer;

    /// <summary>
    /// Remaining automatic reconnect attempts. CheckIfReconnect spends one per try, and
    /// ConnectionStateChangedHandler puts it back to 10 on every change to Connected.
    /// </summary>
    public int ReconnectionTries = 10;
    public float SecondsBetweenConnectionTries = 5;
    public  ApplicationSettings ApplicationSettings;
    public  NetworkSettings NetworkSettings;
    public  TrackingParameters TrackingParameters;
    /// <summary>
    /// Seconds counted up while disconnected. When it reaches SecondsBetweenConnectionTries a try
    /// is made and the count restarts at 0.
    /// </summary>
    public float secondsTillLastConnectionTry;

    /// <summary>
    /// Countdown for the tracking reset window that ResetTrackingForOneSecond starts; it is set
    /// back to 1 when the window ends.
    /// </summary>
    private float secondsLeftForTrackingToggleTrue = 1f;

    public static Manager Instance;
    public NetworkManager networkManager;
    public RGaitController rgController;

    [ HideInInspector ]public ClientMessage clientMessage;
    /// <summary>
    /// Rewritten every frame from clientMessage as JSON, so the outgoing message can be read in the
    /// inspector.
    /// </summary>
    [ SerializeField] [ TextArea( 15,20) ]
    public string ClientMessageString;

    public bool resetTrackingForSeconds;
    /// <summary>
    /// Drive-1 enable bit from the previous controller update, used to notice the device switching
    /// the drive off by itself.
    /// </summary>
    private bool OldDrv1En;

    /// <summary>
    /// Milliseconds since the last controller update while connected; ControllerUpdatedHandler sets
    /// it back to zero.
    /// </summary>
    private float timeSinceLastUpdate;

    [ SerializeField ]
    private ConnectionState _connectionState;
    /// <summary>
    /// The setter raises OnConnectionStateChanged only on an actual change. It queues the event on
    /// UnityMainThreadDispatcher, so listeners run on the main thread even when the state is set
    /// from a network task.
    /// </summary>
    public ConnectionState ConnectionState
    {
        get => _connectionState;
        set
        {
            if( _connectionState != value )
            {
                _connectionState = value;
                UnityMainThreadDispatcher.Instance().Enqueue( () => OnConnectionStateChanged?.Invoke( value ) );
            }
        }
    }

    [ SerializeField ]
    private TherapySessionState _therapySessionState;
    /// <summary>
    /// Unlike ConnectionState, this event runs at once on the caller's thread. The new value is
    /// stored before listeners run, so they read the new state.
    /// </summary>
    public TherapySessionState TherapySessionState
    {
        get => _therapySessionState;
        set
        {
            if( _therapySessionState != value )
            {
                _therapySessionState = value;
                OnTherapySessionStateChanged?.Invoke( value );
            }
        }
    }

    [ SerializeField ]
    private TimerState _timerState;
    /// <summary>
    /// Same rule as TherapySessionState: the value is stored first, then OnTimerStateChanged runs
    /// on the caller's thread, and nothing is raised when the value is unchanged.
    /// </summary>
    public TimerState TimerState
    {
        get => _timerState;
        set
        {
            if( _timerState != value )
            {
                _timerState = value;
                OnTimerStateChanged?.Invoke( value );
            }
        }
    }

    /// <summary>
    /// Raised from SelectedLocaleChangedHandler whenever the Unity Localization locale changes.
    /// </summary>
    public Action OnLocaleChanged;

    public LocalizedStringDatabase stringDB;

    [ HideInInspector ]public UnityEvent<ConnectionState> OnConnectionStateChanged;
    [ HideInInspector ]public UnityEvent<int> OnErrorCodeChanged;
    [ HideInInspector ]public UnityEvent<bool> OnMovementActiveChanged;
    [ HideInInspector ]public UnityEvent<TherapySessionState> OnTherapySessionStateChanged;
    [ HideInInspector ]public UnityEvent<Session> TempSessionCalculated;
    [ HideInInspector ]public UnityEvent<TimerState> OnTimerStateChanged;


    /// <summary>
    /// A second Manager destroys its own GameObject, so only the first one stays as Instance, which
    /// DontDestroyOnLoad keeps across scene loads.
    /// </summary>
    private void Awake()
    {
        ConnectionState = ConnectionState.Disconnected;
        if( Instance != null && Instance != this )
        {
            Destroy( gameObject );
        }

        if( Instance == null )
        {
            Instance = this;
        }

        DontDestroyOnLoad( gameObject );

        // The controller must exist before its events are subscribed further down.
        rgController = new RGaitController();
        clientMessage = new ClientMessage();

        TempPlayer    = new Player();
        CurrentPlayer = new Player();

        LocalizationSettings.SelectedLocaleChanged += SelectedLocaleChangedHandler;

        networkManager = new NetworkManager();

        OnMovementActiveChanged.AddListener( MovementStateChangedHandler );
        OnConnectionStateChanged.AddListener( ConnectionStateChangedHandler );
        OnTimerStateChanged.AddListener( OnTimerStateChangedHandler );

        rgController.OnErrorCodeChanged.AddListener( ErrorCodeChangedHandler );
        rgController.OnStatusCodeChanged.AddListener( StatusCodeChangedHandler );
        rgController.OnControllerUpdated.AddListener( ControllerUpdatedHandler );

        stringDB = LocalizationSettings.StringDatabase;

        OnTherapySessionStateChanged.AddListener( OnTherapySessionStateChangedHandler );
    }

    private void Start()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // The first connection attempt runs one second after Start; Invoke finds the method by its
        // name.
        Invoke( "Connect", 1 );
        // Start runs before the first Update, and Update calls TrackingParameters.Update every
        // frame, so it must be created here.
        TrackingParameters = new TrackingParameters();
    }

    private void Update()
    {
        // Data watchdog. Time.deltaTime is in seconds and is scaled here to milliseconds. If more
        // than 1000 ms pass without a controller update, the link is dropped; at 60 fps that is
        // about 61 frames without data. Outside Connected the counter stays at 0, so a new
        // connection starts fresh.
        if( ConnectionState == ConnectionState.Connected )
        {
            timeSinceLastUpdate += Time.deltaTime * 1000f;
            if( timeSinceLastUpdate > 1000f )
                Disconnect();
        }
        else timeSinceLastUpdate = 0f;

        ClientMessageString = JsonConvert.SerializeObject( clientMessage );

        CheckIfReconnect();
        CheckResetTrackingParameter();
        TrackingParameters.Update();
    }

    /// <summary>
    /// Going to the background drops drive 1 and the connection. CheckIfReconnect retries only
    /// while Application.isFocused.
    /// </summary>
    private void OnApplicationPause( bool pause )
    {
        if( pause )
        {
            Disconnect();
        }
    }

    /// <summary>
    /// Each device update resets the watchdog in Update, then checks whether the device turned
    /// drive 1 off itself.
    /// </summary>
    private void ControllerUpdatedHandler( RGaitController rGaitController )
    {
        timeSinceLastUpdate = 0;
        CheckIfDeviceStoppedMovementItself( rGaitController );
    }

    private void SelectedLocaleChangedHandler( Locale locale )
    {
        OnLocaleChanged?.Invoke();
    }

    private void StatusCodeChangedHandler( int statusCode )
    {
        Debug.Log( $"Status Code changed: {statusCode}" );

    }

    private void ErrorCodeChangedHandler( int errorCode )
    {
        Debug.Log( $"Error Code changed: {errorCode}" );

        OnErrorCodeChanged?.Invoke( errorCode );
    }

    private void ConnectionStateChangedHandler( ConnectionState connectionState )
    {
        Debug.Log( $"Connection State Changed: {connectionState}" );

        // Losing the link clears the drive-1 flag in the outgoing message directly;
        // OnMovementActiveChanged is not raised here.
        if( connectionState == ConnectionState.Disconnected)
        {
            if( clientMessage.GetDrv1On() )
            {
                clientMessage.SetDrv1On(false);
            }
        }

        if( connectionState == ConnectionState.Connected )
        {
            ReconnectionTries = 10;
        }

    }

    /// <summary>
    /// Movement on moves a Ready, Paused or Finished session to Ongoing. Movement off during an
    /// Ongoing session pauses it while the timer is Running or Paused, and finishes it once the
    /// timer is Finished. Other timer states leave the session Ongoing.
    /// </summary>
    private void MovementStateChangedHandler( bool isOn )
    {
        Debug.Log( $"Movement Changed: {isOn}" );

        if( isOn )
        {
            if( TherapySessionState == TherapySessionState.Ready || TherapySessionState == TherapySessionState.Paused || TherapySessionState == TherapySessionState.Finished)
            {
                TherapySessionState = TherapySessionState.Ongoing;
            }
        }
        else
        {
            if( TherapySessionState == TherapySessionState.Ongoing )
            {
                if( TimerState == TimerState.Running || TimerState == TimerState.Paused )
                {
                    TherapySessionPause();
                }

                if( TimerState == TimerState.Finished )
                {
                    TherapySessionFinish();
                }
            }
        }
    }

    /// <summary>
    /// When the timer ends, drive 1 is switched off and movement-off is raised. TimerState is
    /// already Finished at that point, so MovementStateChangedHandler then finishes an Ongoing
    /// session.
    /// </summary>
    private void OnTimerStateChangedHandler( TimerState state )
    {
        if( state == TimerState.Finished )
        {
            clientMessage.SetDrv1On( false );
            OnMovementActiveChanged.Invoke( false );          
        }
    }

    /// <summary>
    /// Pause and finish both copy TempSession totals into the link message before the new state
    /// number and the player's game type are written.
    /// </summary>
    private void OnTherapySessionStateChangedHandler( TherapySessionState state )
    {
        if( state == TherapySessionState.Paused || state == TherapySessionState.Finished )
        {
            CalculateTempSessionDataAndUpdateLinkMessage();
        }

        clientMessage.Lnk.Thst = (int) state;
        clientMessage.Lnk.Lvl = (int) CurrentPlayer.TherapyGameType;
    }

    /// <summary>
    /// Runs ConnectToPerpedes on a thread-pool task so the frame is not blocked while connecting.
    /// </summary>
    public void Connect()
    {
        Debug.Log( "Trying to connect" );
        Task.Run( () => Instance.networkManager.ConnectToPerpedes() );
    }

    /// <summary>
    /// Drive 1 is stopped and listeners are told before the network disconnect starts in the
    /// background. The movement event is raised only when the drive flag was on.
    /// </summary>
    public void Disconnect()
    {
        if( clientMessage.GetDrv1On() )
        {
            clientMessage.SetDrv1On( false );
            OnMovementActiveChanged?.Invoke( false );
        }

        Task.Run( () => Instance.networkManager.Disconnect() );
        Debug.Log( "Disconnecting" );
    }

    public void StartMovement()
    {

        clientMessage.SetDrv1On( true );
        OnMovementActiveChanged?.Invoke( true );
    }

    public void StopMovement()
    {

        clientMessage.SetDrv1On( false );
        OnMovementActiveChanged?.Invoke( false );
    }

    /// <summary>
    /// The slider value is truncated toward zero, so 12.9 becomes 12, before RGaitController
    /// decides whether to send it.
    /// </summary>
    public void SetDrive1Speed( float speedSliderValue )
    {
        rgController.SetDrive1Speed( (int)speedSliderValue );
    }

    /// <summary>
    /// The int is cast straight to Drv1MoveMode. Changing the mode also hooks or unhooks the
    /// interactive speed calculation in RGaitController.
    /// </summary>
    public void SetDrv1Mode( int moveMode )
    {
        rgController.SetDrv1Mode( (Drv1MoveMode)moveMode );
    }

    /// <summary>
    /// Tt is built from two-digit minutes and seconds, so 4 min 7 s gives 04:07. Ts slots 0 to 6
    /// hold distance, steps, average speed, weight support, then total, left and right leg
    /// activity, in that order. TempSessionCalculated listeners get the session only after all
    /// slots are set.
    /// </summary>
    public void CalculateTempSessionDataAndUpdateLinkMessage()
    {
        TempSession.CalculateAllData();
        clientMessage.Lnk.Tt = TempSession.Duration.Minutes.ToString( "00" ) + ":" + TempSession.Duration.Seconds.ToString( "00" );
        clientMessage.Lnk.Ts[ 0 ] = TempSession.DistanceWalkedM;
        clientMessage.Lnk.Ts[ 1 ] = TempSession.StepsWalkedSteps;
        clientMessage.Lnk.Ts[ 2 ] = TempSession.AvgSpeedSteps;
        clientMessage.Lnk.Ts[ 3 ] = TempSession.AvgWeightSupport;
        clientMessage.Lnk.Ts[ 4 ] = TempSession.AvgTotalLegActivity;
        clientMessage.Lnk.Ts[ 5 ] = TempSession.AvgLeftLegActivity;
        clientMessage.Lnk.Ts[ 6 ] = TempSession.AvgRightLegActivity;

        TempSessionCalculated?.Invoke( TempSession );
    }

    public void CalculateCurrentSessionData()
    {
        CurrentSession.CalculateAllData();
    }

    /// <summary>
    /// Starts a window of about one second in which CheckResetTrackingParameter keeps the reset
    /// flag set in clientMessage.
    /// </summary>
    public void ResetTrackingForOneSecond()
    {
        resetTrackingForSeconds = true;
    }

    /// <summary>
    /// Retries only while disconnected, focused, with tries left and NetworkSettings.AutoConnect
    /// on. With the defaults of 5 s and 10 tries, a lost link is retried every 5 s up to 10 times.
    /// After that it is left alone until a Connected state restores the count.
    /// </summary>
    private void CheckIfReconnect()
    {
        if( ConnectionState == ConnectionState.Disconnected )
        {
            if( Application.isFocused )
            {
                if( ReconnectionTries > 0 )
                {
                    if( NetworkSettings.AutoConnect )
                    {
                        if( secondsTillLastConnectionTry < SecondsBetweenConnectionTries )
                        {
                            secondsTillLastConnectionTry += Time.deltaTime;
                        }
                        else
                        {
                            if( ConnectionState == ConnectionState.Disconnected )
                            {
                                secondsTillLastConnectionTry = 0;
                                Debug.Log( $"Trying to reconnect: {ReconnectionTries} Tries left" );
                                ReconnectionTries--;
                                Connect();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reacts only to a falling edge of the device's Drv1En bit, true on the last update and false
    /// now, so the outgoing flag follows the device. The event is queued for the main thread.
    /// </summary>
    private void CheckIfDeviceStoppedMovementItself( RGaitController controller)
    {
        if( OldDrv1En && !controller.MoveStatus.Drv1En )
        {
            clientMessage.SetDrv1On( false );
            UnityMainThreadDispatcher.Instance().Enqueue( () => OnMovementActiveChanged?.Invoke(false) );
        }
        OldDrv1En = controller.MoveStatus.Drv1En;
    }

    /// <summary>
    /// Sends ResetTrackParameters(true) every frame until the countdown drops below zero. It then
    /// sends false once and rearms the countdown for the next call.
    /// </summary>
    private void CheckResetTrackingParameter()
    {
        if( resetTrackingForSeconds )
        {
            clientMessage.ResetTrackParameters( true );
            secondsLeftForTrackingToggleTrue -= Time.deltaTime;
            if( secondsLeftForTrackingToggleTrue < 0f )
            {
                resetTrackingForSeconds = false;
                secondsLeftForTrackingToggleTrue = 1;
                clientMessage.ResetTrackParameters( false );
            }
        }
    }

    /// <summary>
    /// These methods go through the TherapySessionState setter, so asking for the current state
    /// again raises no event.
    /// </summary>
    public void TherapySessionReady()
    {
        TherapySessionState = TherapySessionState.Ready;
    }

    public void TherapySessionPause()
    {
        TherapySessionState = TherapySessionState.Paused;

    }

    public void TherapySessionOngoing()
    {
        TherapySessionState = TherapySessionState.Ongoing;
    }

    public void TherapySessionOff()
    {
        TherapySessionState = TherapySessionState.NoSession;
    }

    public void TherapySessionFinish()
    {
        TherapySessionState = TherapySessionState.Finished;
    }

}
