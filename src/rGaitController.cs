/*
 * Models the gait device's state from each parsed data frame and derives a patient participation
 * rating that can scale the drive speed. UpdateController copies each array of a JsonDataPerPedes
 * frame into holder classes that decode it: bit fields, set points, sensors and footplate loads.
 * It then lets RatingSystem rate the frame, averages a foot rating, raises update and new-cycle
 * events and writes three rating values into Manager's client message. Speed requests pass through
 * SetDrive1Speed. In Manual mode the slider value is sent as is. In Interactive mode,
 * CalculateInteractiveSpeed, hooked to ServerMessageHandler, sends the slider value scaled by
 * ScaledRating.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Windows;

/// <summary>
/// Manager creates one instance in Awake and reuses it for every frame. The holder objects are
/// updated in place, except Lnk0, which is replaced whenever a frame carries one.
/// </summary>
[ Serializable ]
public class RGaitController
{
    [ SerializeField ] [ TextArea( 15, 20 ) ]
    public string JSON;

    public Lnk0 Lnk0;
    public TimePP TimePP;
    public SystemPP SystemPP;
    public MoveStatus MoveStatus;
    public SetPoints UserSetPoints;
    public SetPoints CurrentSetPoints;
    public Cadence Cadence;
    public TrackingData TrackingData;
    public Sensors Sensors;
    public FootplateSensors LFP;
    public FootplateSensors RFP;
    public FootplateData FootplateData;
    public Sync Sync;
    public RatingSystem RatingSystem;

    [ HideInInspector ]
    public UnityEvent<RGaitController> OnControllerUpdated;

    [ HideInInspector ]
    public UnityEvent<RGaitController> OnNewCycle;

    [ HideInInspector ]
    public UnityEvent<float> OnSpeedSliderChanged;

    [ HideInInspector ]
    public UnityEvent<int> OnErrorCodeChanged;

    [ HideInInspector ]
    public UnityEvent<int> OnStatusCodeChanged;

    /// <summary>
    /// Set through SetDrv1Mode. It decides whether slider values go straight to the device or are
    /// first scaled by ScaledRating.
    /// </summary>
    public Drv1MoveMode moveMode;

    public float DeloadRating;
    public float LeftFootRating;
    public float RightFootRating;
    public float FootRating;
    public float TotalRating;
    public float ScaledRating;
    /// <summary>
    /// Divisor for ScaledRating. A TotalRating equal to this value already counts as full
    /// participation; for example 0.5 makes a rating of 0.5 map to 1.
    /// </summary>
    public float expectedPatientParticipation =1;

    /// <summary>
    /// Number of recent foot ratings averaged into FootRating; the oldest is dropped once the queue
    /// holds this many.
    /// </summary>
    public int FootRatingQueueSize = 20;

    public Queue<float> FootRatingQueue;

    [ SerializeField ] private int speedSliderValue;

    [ SerializeField ] private float calculatedSpeed;

    /// <summary>
    /// Starts at -1, so on the first frame any cycle value of -1 or more does not count as a new
    /// cycle.
    /// </summary>
    [ SerializeField ] private int lastCycleValue = -1;

    public RGaitController()
    {
        Lnk0 = new Lnk0();
        FootRatingQueue = new Queue<float>();

        TimePP               = new TimePP();
        SystemPP             = new SystemPP();
        MoveStatus           = new MoveStatus();
        UserSetPoints        = new SetPoints();
        CurrentSetPoints     = new SetPoints();
        Cadence              = new Cadence();
        TrackingData         = new TrackingData();
        Sensors              = new Sensors();
        LFP                  = new FootplateSensors();
        RFP                  = new FootplateSensors();
        FootplateData        = new FootplateData();
        Sync                 = new Sync();
        RatingSystem         = new RatingSystem();
        OnControllerUpdated  = new UnityEvent<RGaitController>();
        OnNewCycle           = new UnityEvent<RGaitController>();
        OnSpeedSliderChanged = new UnityEvent<float>();
        OnErrorCodeChanged   = new UnityEvent<int>();
        OnStatusCodeChanged  = new UnityEvent<int>();
    }

    /// <summary>
    /// Sys, Mov, Tr and Sens are indexed without null checks, so Sys needs at least three entries
    /// and Sens at least 24. LFP, RFP and Lnk0 may be missing; they then keep their last values.
    /// The method always returns true.
    /// </summary>
    public bool UpdateController( JsonDataPerPedes Data, string JSON )
    {
        this.JSON = JSON;

        if( Data.Lnk0 != null )
        {
            Lnk0 = Data.Lnk0;
        }

        TimePP.UpdateTime( Data.Ti );

        // The change is found by comparing against the stored code, but the queued action reads
        // SystemPP.errorCode only when the dispatcher runs it, not at the time of this comparison.
        if( SystemPP.errorCode != ( int ) Data.Sys[ 2 ] )
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() => OnErrorCodeChanged?.Invoke(this.SystemPP.errorCode));
        }

        // The status code follows the same pattern as the error code above.
        if( SystemPP.statusCode != ( int ) Data.Sys[ 1 ] )
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() => OnStatusCodeChanged?.Invoke(this.SystemPP.statusCode));
        }

        SystemPP.UpdateSystemPP( Data.Sys );
        MoveStatus.UpdateMovementStatus( Data.Mov );
        UserSetPoints.UpdateSetPoints( Data.Sp );
        CurrentSetPoints.UpdateSetPoints( Data.Sp2 );
        Cadence.UpdateCadence( Data.Cd );
        TrackingData.UpdateTrackData( Data.Tr );
        Sensors.UpdateSensors( Data.Sens );

        if( Data.LFP != null )
            LFP.UpdateFPSensors( Data.LFP );
        if( Data.RFP != null )
            RFP.UpdateFPSensors( Data.RFP );

        FootplateData.UpdateFPData( Data.FP );
        Sync.UpdateSync( Data.Sync );

        // RatingSystem must see this frame's footplate, sync, sensor, movement and cadence data.
        // It therefore runs after all holders are updated and before CalculateSimpleRatings reads
        // its results.
        RatingSystem.UpdateRating( FootplateData, Sync, Sensors, MoveStatus, Cadence);

        CalculateSimpleRatings();

        OnControllerUpdated?.Invoke( this );

        // A cycle counter lower than the last one means it wrapped around, so 97 followed by 3
        // raises OnNewCycle; equal or rising values do not.
        if( Sync.cycleValue < lastCycleValue )
        {
            OnNewCycle?.Invoke( this );
        }

        lastCycleValue = Sync.cycleValue;

        // The three real-time ratings are scaled to percent, so an RTValue of 0.42 is sent as 42.
        Manager.Instance.clientMessage.Lnk.Rt[ 0 ] = RatingSystem.DeLoadRating.RTValue * 100;
        Manager.Instance.clientMessage.Lnk.Rt[ 1 ] = RatingSystem.LeftFootRating.stanceWeightRating.RTValue * 100;
        Manager.Instance.clientMessage.Lnk.Rt[ 2 ] = RatingSystem.RightFootRating.stanceWeightRating.RTValue * 100;

        return true;
    }

    /// <summary>
    /// Remaps raw footplate channels into the seven-slot load arrays that Sensors holds. Slots 1 to
    /// 6 take single channels or channel pairs in a side-specific order, and slot 0 is their sum.
    /// The locals are the same arrays Sensors holds, so Sensors sees these writes. FootplateData
    /// then gets the left total, right total and grand total in Loads 0, 1 and 2; left 30 and right
    /// 45 give 75.
    /// </summary>
    private void ManipulateFootplateData()
    {
        float[] FootplateLoadsLeft = Sensors.LeftFootplateLoads;
        FootplateLoadsLeft[ 1 ] = LFP.Loads[ 3 ];
        FootplateLoadsLeft[ 2 ] = LFP.Loads[ 2 ];
        FootplateLoadsLeft[ 3 ] = LFP.Loads[ 4 ];
        FootplateLoadsLeft[ 4 ] = LFP.Loads[ 5 ];
        FootplateLoadsLeft[ 5 ] = LFP.Loads[ 6 ] + LFP.Loads[ 7 ];
        FootplateLoadsLeft[ 6 ] = LFP.Loads[ 0 ] + LFP.Loads[ 1 ];
        FootplateLoadsLeft[ 0 ] = FootplateLoadsLeft[ 1 ] + FootplateLoadsLeft[ 2 ] + FootplateLoadsLeft[ 3 ] + FootplateLoadsLeft[ 4 ] + FootplateLoadsLeft[ 5 ] + FootplateLoadsLeft[ 6 ];

        float[] FootplateLoadsRight = Sensors.RightFootplateLoads;
        FootplateLoadsRight[ 1 ] = RFP.Loads[ 4 ];
        FootplateLoadsRight[ 2 ] = RFP.Loads[ 5 ];
        FootplateLoadsRight[ 3 ] = RFP.Loads[ 3 ];
        FootplateLoadsRight[ 4 ] = RFP.Loads[ 2 ];
        FootplateLoadsRight[ 5 ] = RFP.Loads[ 0 ];
        FootplateLoadsRight[ 6 ] = RFP.Loads[ 6 ] + RFP.Loads[ 7 ];
        FootplateLoadsRight[ 0 ] = FootplateLoadsRight[ 1 ] + FootplateLoadsRight[ 2 ] + FootplateLoadsRight[ 3 ] + FootplateLoadsRight[ 4 ] + FootplateLoadsRight[ 5 ] + FootplateLoadsRight[ 6 ];

        FootplateData.Loads[ 0 ]          = FootplateLoadsLeft[ 0 ];
        FootplateData.TotalLeftFootLoad = FootplateLoadsLeft[ 0 ];

        FootplateData.Loads[ 1 ]           = FootplateLoadsRight[ 0 ];
        FootplateData.TotalRightFootLoad = FootplateLoadsRight[ 0 ];

        FootplateData.Loads[ 2 ]             = FootplateData.TotalFootplateLoad = FootplateLoadsLeft[ 0 ] + FootplateLoadsRight[ 0 ];


    }

    /// <summary>
    /// Deload uses RatingSystem's moving average, while the feet use real-time stance weight
    /// values.
    /// </summary>
    private void CalculateSimpleRatings()
    {
        DeloadRating = RatingSystem.DeLoadRating.MovAvgValue;
        LeftFootRating = RatingSystem.LeftFootRating.stanceWeightRating.RTValue;
        RightFootRating = RatingSystem.RightFootRating.stanceWeightRating.RTValue;

        int LeftPhase = FootplateData.GaitPhaseLeftFoot;
        int RightPhase = FootplateData.GaitPhaseRightFoot;

        // Both feet are rated in phases 102 to 106; the left foot wins when both are in range. If
        // neither foot qualifies, the previous averaged FootRating is queued again.
        if( LeftPhase >= 102 && LeftPhase <= 106 && !float.IsNaN( LeftFootRating ) )
        {
            FootRating = Mathf.Clamp01( LeftFootRating );
        }
        else if( RightPhase >= 102 && RightPhase <= 106 && !float.IsNaN( RightFootRating ) )
        {
            FootRating = Mathf.Clamp01( RightFootRating );
        }

        // The queue acts as a ring buffer of the last FootRatingQueueSize values. After Enqueue
        // the count is at least 1, so the division below never divides by zero.
        if( FootRatingQueue.Count >= FootRatingQueueSize )
        {
            FootRatingQueue.Dequeue();
        }
        FootRatingQueue.Enqueue( FootRating );

        // FootRating is reused first as the sum, then as the mean; queued values 0.5, 0.7 and 0.9
        // give 0.7.
        FootRating = 0;

        foreach( var rating in FootRatingQueue )
        {
            FootRating += rating;
        }

        FootRating /= FootRatingQueue.Count;

        // Deload and the averaged foot rating count equally, so 0.6 and 0.8 give 0.7. With
        // expectedPatientParticipation at 0.5, the scaled value 1.4 is clamped to 1.
        TotalRating = Mathf.Clamp01( ( DeloadRating + FootRating ) / 2 );
        ScaledRating = Mathf.Clamp01( TotalRating / expectedPatientParticipation );
    }

    /// <summary>
    /// The slider value is kept for Interactive mode, and only Manual mode forwards it to the
    /// device unchanged. OnSpeedSliderChanged listeners hear every value in either mode.
    /// </summary>
    public void SetDrive1Speed( int speedSliderValue )
    {
        this.speedSliderValue = speedSliderValue;
        OnSpeedSliderChanged?.Invoke( speedSliderValue );

        if( moveMode == Drv1MoveMode.Manual )
        {
            Manager.Instance.clientMessage.SetDrv1Speed( speedSliderValue );
        }
        

    }
    /// <summary>
    /// Entering Interactive hooks CalculateInteractiveSpeed to ServerMessageHandler's main-thread
    /// controller updates. Any other mode removes it, which does nothing when it was not hooked.
    /// </summary>
    public void SetDrv1Mode( Drv1MoveMode moveMode )
    {
        this.moveMode = moveMode;
        if( moveMode == Drv1MoveMode.Interactive )
        {

            ServerMessageHandler.Instance.OnGameControllerUpdateMainThread += CalculateInteractiveSpeed;
        }
        else
        {

            ServerMessageHandler.Instance.OnGameControllerUpdateMainThread -= CalculateInteractiveSpeed;
        }

    }

    /// <summary>
    /// The speed is the slider value times ScaledRating, clamped to 3..80 and truncated. Slider 50
    /// with rating 0.7 sends 35; rating 0.02 gives 1, which is raised to 3. calculatedSpeed keeps
    /// the unclamped product for the inspector. The mode check here means a call arriving after
    /// leaving Interactive sends nothing.
    /// </summary>
    private void CalculateInteractiveSpeed( RGaitController Controller )
    {
        if( moveMode == Drv1MoveMode.Interactive )
        {
            
                calculatedSpeed = speedSliderValue * ScaledRating;

                Manager.Instance.clientMessage.SetDrv1Speed( ( int ) Mathf.Clamp( speedSliderValue * ScaledRating, 3, 80 ) );
        }
    }

}

/// <summary>
/// UpdateTime keeps the device's time string as received and stamps dateTime with the local clock
/// at receipt; the string is not parsed.
/// </summary>
[ Serializable ]
public class TimePP
{
    [ SerializeField ]
    public DateTime dateTime;

    [ SerializeField ]
    public string Time;

    private CultureInfo cultureInfo;
    private string format;

    public TimePP()
    {
        cultureInfo = new CultureInfo( "en-Us" );
        dateTime    = new DateTime();
        Time        = "";
        format      = "MM/dd/yy HH:mm:ss.fff";
    }

    public void UpdateTime( string time )
    {
        Time     = time;
        dateTime = DateTime.Now;
    }

    public override string ToString()
    {
        return Time;
    }
}

/// <summary>
/// UpdateSystemPP reads supply voltage, status code and error code from Sys entries 0 to 2, then
/// splits the status code into flags.
/// </summary>
[ Serializable ]
public class SystemPP
{
    public float        supplyVoltage;
    public int          statusCode;
    public int          errorCode;
    public bool         PosDrv3Valid;
    public bool         PosDrv7Valid;
    public bool         SWLValid;
    public bool         SWRValid;
    public bool         ClientAuthentication;
    public bool         ClientConnected;
    public bool         UserSocketPolling;
    public bool         GamingSocketPolling;
    public bool         Gaming2SocketPolling;
    public bool         ServiceModeOn;
    public bool         LimitedMovementAllowed;
    public bool         EmergencyStop;
    public string       binaryStatusCode;

    public void UpdateSystemPP( List<float> Sys )
    {
        supplyVoltage = Sys[ 0 ];
        statusCode    = ( int ) Sys[ 1 ];
        errorCode     = ( int ) Sys[ 2 ];

        // The status code is written in binary, padded to 16 digits and reversed, so array index i
        // is bit i. For example 129 sets bits 0 and 7, which turns on PosDrv3Valid and
        // ClientConnected. Bits 1, 5, 11 and 12 are not read.
        binaryStatusCode = Convert.ToString( statusCode, 2 );
        if( binaryStatusCode.Length < 16 )
        {
            binaryStatusCode = binaryStatusCode.PadLeft( 16, '0' );
        }

        var arrBitChars = binaryStatusCode.ToCharArray();
        Array.Reverse( arrBitChars );

        try
        {
            PosDrv3Valid           = arrBitChars[ 0 ] == '1';
            PosDrv7Valid           = arrBitChars[ 2 ] == '1';
            SWLValid               = arrBitChars[ 3 ] == '1';
            SWRValid               = arrBitChars[ 4 ] == '1';
            ClientAuthentication   = arrBitChars[ 6 ] == '1';
            ClientConnected        = arrBitChars[ 7 ] == '1';
            UserSocketPolling      = arrBitChars[ 8 ] == '1';
            GamingSocketPolling    = arrBitChars[ 9 ] == '1';
            Gaming2SocketPolling   = arrBitChars[ 10 ] == '1';
            ServiceModeOn          = arrBitChars[ 13 ] == '1';
            LimitedMovementAllowed = arrBitChars[ 14 ] == '1';
            EmergencyStop          = arrBitChars[ 15 ] == '1';

        }
        catch
        {
            Debug.LogError( "Cant parse statuscode" );
        }
    }

    public override string ToString()
    {
        return $"supplyVoltage: {supplyVoltage}, StatusCode: {statusCode}, ErrorCode: {errorCode} \n" +
               $"PosDrv3Valid: {PosDrv3Valid}, PosDrv7Valid: {PosDrv7Valid}, SWLValid: {SWLValid}, SWRValid: {SWRValid}, ClientAuthentication: {ClientAuthentication}, " +
               $"ClientConnected: {ClientConnected}, UserSocketPollinng: {UserSocketPolling}, GamingSocketPolling: {GamingSocketPolling}, Gaming2SocketPolling: {Gaming2SocketPolling}, " +
               $"ServiceModeOn: {ServiceModeOn}, LimitedMovementAllowed: {LimitedMovementAllowed}, EmergencyStop: {EmergencyStop}, BinaryStatusCode: {binaryStatusCode}";
    }
}

/// <summary>
/// Unlike SystemPP, the string here is not reversed, so index 0 is the highest of 16 bits:
/// binary[0] is bit 15 and binary[15] is bit 0.
/// </summary>
[ Serializable ]
public class MoveStatus
{
    public bool MovementActive;
    public bool Drv1En;
    public bool Drv2En;
    public bool Drv3En;
    public bool Drv4En;
    public bool Drv5En;
    public bool Drv6En;
    public bool Drv7En;
    public bool HapticFeedbackEn;
    private string binary;

    public void UpdateMovementStatus(int MoveStatus)
    {
        // For example 32896 (hex 8080) gives 1000000010000000, which sets MovementActive and
        // Drv1En. Only values below 65536 give exactly 16 digits; a larger value makes the string
        // longer, and every index then reads a different bit.
        binary = Convert.ToString( MoveStatus, 2 );
        if( binary.Length < 16 )
        {
            binary = binary.PadLeft( 16, '0' );
        }

        MovementActive      = binary[ 0 ]  == '1';
        Drv1En              = binary[ 8 ]  == '1';
        Drv2En              = binary[ 9 ]  == '1';
        Drv3En              = binary[ 10 ] == '1';
        Drv4En              = binary[ 11 ] == '1';
        Drv5En              = binary[ 12 ] == '1';
        Drv6En              = binary[ 13 ] == '1';
        Drv7En              = binary[ 14 ] == '1';
        HapticFeedbackEn    = binary[ 15 ] == '1';
    }

    public override string ToString()
    {
        return $"MovementActive: {MovementActive}, Drv1En: {Drv1En}, Drv2En: {Drv2En}, Drv3En: {Drv3En}, Drv4En: {Drv4En}, Drv5En: {Drv5En}, Drv6En: {Drv6En}, Drv7En: {Drv7En}, HapticFeedbackEn: {HapticFeedbackEn}";
    }
}

/// <summary>
/// UpdateSetPoints accepts only a list of exactly eight values. A null or differently sized list is
/// logged, and the previous set points stay.
/// </summary>
[ Serializable ]
public class SetPoints
{
    public  float StepLengthLeft;
    public  float StepLengthRight;
    public  int   Speed;
    public  float PelvisAmp;
    public  float PelvisPhase;
    public  float DynVerAmp;
    public  float DynVerPhase;
    public  float Deload;

    public void UpdateSetPoints(List<float> SetPoints)
    {
        if( SetPoints != null && SetPoints.Count == 8 )
        {
            StepLengthLeft = SetPoints[ 0 ];
            StepLengthRight = SetPoints[ 1 ];
            // Speed is truncated to an int, so 12.8 becomes 12.
            Speed = ( int ) SetPoints[ 2 ];
            PelvisAmp = SetPoints[ 3 ];
            PelvisPhase = SetPoints[ 4 ];
            DynVerAmp = SetPoints[ 5 ];
            DynVerPhase = SetPoints[ 6 ];
            Deload = SetPoints[ 7 ];
        }
        else
        {
            Debug.Log( "UpdateSetPoints: No valid SetPoint List" );
        }

    }

    public override string ToString()
    {
        return $"StepLengthLeft: {StepLengthLeft}, StepLengthRight: {StepLengthRight}, Speed: {Speed}, PelvisAmp: {PelvisAmp}, " +
               $"PelvisPhase: {PelvisPhase}, DynVerAmp: {DynVerAmp}, DynVerPhase: {DynVerPhase}, Deload: {Deload}";
    }
}

/// <summary>
/// Only a list of exactly two values updates CurrentSpeed, taken from its first entry. The second
/// entry is not read, and any other input keeps the old value.
/// </summary>
[ Serializable ]
public class Cadence
{
    public int CurrentSpeed;

    public void UpdateCadence( List<int> Cadence )
    {
        if( Cadence != null )
        {
            if( Cadence.Count == 2 )
            {
                CurrentSpeed = Cadence[ 0 ];
            }
        }
    }
}

/// <summary>
/// Tr[0] must already be a string, since it is cast. Tr[1] and Tr[2] are parsed from their text
/// with float.Parse and int.Parse, which use the current culture and throw on text they cannot
/// read.
/// </summary>
[ Serializable ]
public class TrackingData
{
    public string TrackTime;
    public float TrackDistance;
    public int NumberOfSteps;

    public void UpdateTrackData( List<object> Tr )
    {
        TrackTime      =  ( string ) Tr[ 0 ];
        TrackDistance  =   float.Parse( Tr[ 1 ].ToString() );
        NumberOfSteps  =   int.Parse( Tr[2].ToString());
    }

    public override string ToString()
    {
        return $"TrackTime: {TrackTime}, TrackDistance: {TrackDistance}, NumberOfSteps: {NumberOfSteps}";
    }
}

/// <summary>
/// UpdateSensors needs at least 24 values: ten scalars at 0 to 9, seven left footplate loads at 10
/// to 16 and seven right ones at 17 to 23. GetRange throws when the list is shorter, and each call
/// replaces both load arrays with new ones.
/// </summary>
[ Serializable ]
public class Sensors
{
    public float LeftFootPosX;
    public float RightFootPosX;
    public float Drive2Pos;
    public float Drive3PelvisPos;
    public float StepLengthLeft;
    public float StepLengthRight;
    public float Drive6Pos;
    public float Drive7Pos;
    public float PatientWeight;
    public float WeightSupport;
    public float[] LeftFootplateLoads=new float[7];
    public float[] RightFootplateLoads=new float[7];

    public void UpdateSensors( List<float> Sens )
    {
        LeftFootPosX     = Sens[0];
        RightFootPosX                  = Sens[ 1 ];
        Drive2Pos                      = Sens[ 2 ];
        Drive3PelvisPos                = Sens[ 3 ];
        StepLengthLeft                 = Sens[ 4 ];
        StepLengthRight                = Sens[ 5 ];
        Drive6Pos                      = Sens[ 6 ];
        Drive7Pos                      = Sens[ 7 ];
        PatientWeight                  = Sens[ 8 ];
        WeightSupport                  = Sens[ 9 ];
        LeftFootplateLoads             = Sens.GetRange( 10, 7 ).ToArray(); 
        RightFootplateLoads            = Sens.GetRange( 17, 7 ).ToArray();
    }

    public override string ToString()
    {
        return $"LeftFootPosX: {LeftFootPosX}, RightFootPosX: {RightFootPosX}, Drive2Pos: {Drive2Pos}, Drive3PelvisPos: {Drive3PelvisPos}, \n" +
               $"StepLengthLeft: {StepLengthLeft}, StepLengthRight: {StepLengthRight}, \n " +
               $"Drive6Pos: {Drive6Pos}, Drive7Pos: {Drive7Pos}, PatienWeight: {PatientWeight}, WeightSupport: {WeightSupport}, \n" +
               $"LeftFootplateLoads: [{LeftFootplateLoads[0]}, {LeftFootplateLoads[1]}, {LeftFootplateLoads[2]}, {LeftFootplateLoads[3]}, " +
               $"{LeftFootplateLoads[4]}, {LeftFootplateLoads[5]}, {LeftFootplateLoads[6]}], \n"+
               $"RightFootplateLoads: [{RightFootplateLoads[0]}, {RightFootplateLoads[1]}, {RightFootplateLoads[2]}, {RightFootplateLoads[3]}, " +
               $"{RightFootplateLoads[4]}, {RightFootplateLoads[5]}, {RightFootplateLoads[6]}]";
    }
}

/// <summary>
/// Holds nine load channels, and UpdateFPSensors ignores a list of any other length. In a
/// nine-value list, a NaN entry keeps that channel's last value and is logged; ToString here is the
/// default object one, so the log prints the type name.
/// </summary>
[ Serializable ]
public class FootplateSensors
{
    public float[] Loads;

    public FootplateSensors()
    {
        Loads = new float[ 9 ];
    }

    public void UpdateFPSensors( List<float> FP)
    {
        if( FP.Count == Loads.Length )
        {
            for( int i = 0; i < FP.Count; i++ )
            {
                if( !float.IsNaN(FP[i]))
                {
                    Loads[i] = FP[ i ];
                }else
                {
                    Debug.Log( ( ToString() + $": FP[{i}] is NaN" ) );
                }
            }
        }
    }
}
