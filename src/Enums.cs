/// <summary>
/// Enums of the therapy, patient and chart settings. They are numbered 0, 1, 2... in the order given,
/// because dropdowns and toggle groups turn their index into the member of that value.
/// </summary>
public enum TherapySessionState
{
    NoSession,
    Ready,
    Ongoing,
    Paused,
    Finished
}

/// <summary>
/// The 0/1 of ClientMessage.SetDrv1Mode.
/// </summary>
public enum Drv1MoveMode
{
    Manual,
    Interactive
}

/// <summary>
/// The device's stop modes 0 to 5.
/// </summary>
public enum StopMode
{
    StopMode0,
    StopMode1,
    StopMode2,
    StopMode3,
    StopMode4,
    StopMode5
}

/// <summary>
/// The gait tutor, then the games; the value is sent as Lnk.Lvl.
/// </summary>
public enum GameTypes
{
    GaitTutor,
    Game1,
    Game2
}

public enum WeightSupportDisplay
{
    Kilogram,
    Percent
}

public enum AffectedSide
{
    Left,
    Right,
    Both
}

public enum ShoeSize
{
    _EUR35,
    _EUR36,
    _EUR37,
    _EUR38,
    _EUR39,
    _EUR40,
    _EUR41,
    _EUR42,
    _EUR43,
    _EUR44,
    _EUR45,
    _EUR46,
    _EUR47
}

public enum HipHorizontal
{
    Neutral,
    Left,
    Right
}

public enum HipVertical
{
    Neutral,
    Up,
    Down
}

/// <summary>
/// One member per chartable field of Session, named exactly as the field.
/// </summary>
public enum CompareAllSessionsOptions
{
    Duration,
    StepsWalkedSteps,
    DistanceWalkedM,
    AvgSpeedSteps,
    AvgWeightSupport,
    AvgTotalLegActivity,
    AvgLeftLegActivity,
    AvgRightLegActivity
}

/// <summary>
/// One member per chartable field of Session.SessionTickData, named exactly as the field.
/// </summary>
public enum SessionDetailOptions
{
    TrackDistance,
    NumberOfSteps,
    SpeedSteps,
    WeightSupport,
    TotalLegActivity,
    LeftLegActivity,
    RightLegActivity
}
