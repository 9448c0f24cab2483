/*
 * A dial-style countdown timer. Dragging on the clock face sets whole minutes from the pointer
 * angle, at six degrees per minute up to 60, and copies the value to every other Timer found at
 * start. While connected, the Drv1 drive flag moves the timer between Running and Paused, and a
 * lost connection pauses it. Only a Running timer counts down, and reaching zero gives Finished.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Localization;
using System;

public enum TimerState
{
    NotSet,
    Set,
    Running,
    Finished, Paused
}

public class Timer : MonoBehaviour
{
    public bool PressResetsTracking = true;

    [SerializeField]
    [Tooltip("How far from angle 0 we start to snap the clock to 0")]
    private float snapZone = 10f;
    
    // The public property for the current state
    [SerializeField]
    private TimerState _state;

    public UnityEvent<TimerState> OnTimerStateChanged;

    /// <summary>
    /// The event fires only on a real change, so the same state assigned every frame notifies
    /// listeners once.
    /// </summary>
    public TimerState State {
        get => _state;
        set {
            if (_state != value) {
                _state = value;
                // raise the event, e.g. set visuals
                OnTimerStateChanged?.Invoke(value);
            }
        }
    }
    public float timeLeftNormalized {get; private set;}

    //holds the rect transform of the arm to move 
    [SerializeField]
    private RectTransform timerRectTransform;

    [SerializeField]
    private Text TimeText;
    [SerializeField]
    private CustomButton checkPressedButton;

    [SerializeField]
    private Image TimerLoadingFill;

    [SerializeField]
    private Image TimerLoadingFillAnimation;

    [SerializeField]
    private RectTransform TimerDeadZoneRect;

    [SerializeField]
    private float degree;
    [SerializeField]
    private float time;

    [SerializeField]
    private Vector2 mousePosition;
    [SerializeField]
    private Vector2 timerPosition;
    [SerializeField]   
    private Vector2 localPosition;
    [SerializeField]
    private  Vector2 normedInputPos;
    private  TimeSpan remainingTime;
    private float setTimeInSeconds;
    private float lastDegree;

    public List<Timer> OtherTimers;


    void Start()
    {
        // The list is built once from the Timers present at start, so timers created later are not
        // included.
        OtherTimers = new List<Timer>();
        var allTimers = FindObjectsOfType<Timer>();
        foreach(var timer in allTimers)
        {
            if(timer != this)
            {
                OtherTimers.Add(timer);
            }
        }
        State = TimerState.NotSet;
    }

	private void Update() {
        CheckInputAndUpdateUIElements();
        // Input is handled before the drive check, and the countdown runs before the finish check,
        // so a timer reaching zero is marked Finished in that same frame.
        CheckIfRunningOrPaused();
        
        CalculateTimeLeft();
        CheckIfFinished();
        AnimateTimer();
        
	}

    private void CheckIfRunningOrPaused()
    {
        if(Manager.Instance.ConnectionState == ConnectionState.Connected) {
            if (State == TimerState.Set || State == TimerState.Paused) {

                if(Manager.Instance.clientMessage.GetDrv1On())
                {
                    State = TimerState.Running;
                }
            }
            if(State == TimerState.Running) {
                if(!Manager.Instance.clientMessage.GetDrv1On())
                {
                    State = TimerState.Paused;
                }
            }
        }
        else
        {
            if(State == TimerState.Running)
            {
                State = TimerState.Paused;
            }
        }
    }

    //calculate how much time is left in normalized (for the timer visuals) and exact values (for the exact timer time)
    private void CalculateTimeLeft() {
        if(State == TimerState.Running) {
            // For a 10-minute timer, setTimeInSeconds is 600, so a 0.02 s frame lowers the
            // normalized value by about 0.000033 and the TimeSpan by 0.02 s.
            timeLeftNormalized -= Time.deltaTime / setTimeInSeconds;
            remainingTime = remainingTime.Subtract(TimeSpan.FromSeconds(Time.deltaTime));
        }
	}

    private void CheckIfFinished() {
        // Any state other than NotSet with no time left becomes Finished; since the setter ignores
        // repeats, this fires the event only once.
        if(State != TimerState.NotSet && remainingTime.TotalMilliseconds <= 0) {
            timeLeftNormalized = 0;
            State = TimerState.Finished;
        }
	}

    //Checks for input, and updates the ui elements accordingly
    private void CheckInputAndUpdateUIElements()
    {
        //outside the if, because this should be immediatly set to true if we switch from the string to the clock without
        //changing the normedInputPos (by moving the pointer)
        bool inputDown = (Input.GetMouseButtonDown(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began));
      
        //if our finger is down
        if (checkPressedButton.isPressed)
        {
            // We need to pause timers, when user Intersects; an unset timer stays unset
            if (State != TimerState.NotSet)
                State = TimerState.Paused;
            
            mousePosition = Input.mousePosition;


            // Presses inside the dead zone circle at the centre are ignored; near the centre, a
            // small pointer move swings the angle a lot.
            if(!CheckIfScreenPositionIsInRectTransformCircle(mousePosition,TimerDeadZoneRect)){
                timerPosition = transform.position;

                localPosition = mousePosition - timerPosition;
                //calculate our angle
                degree = Vector2.SignedAngle(Vector2.up, localPosition);

                //Make our angle range from 0 to 360 instead of -180 to 180
                if (degree <= 0)
                {
                    // SignedAngle from up is negative clockwise, so this yields clockwise degrees:
                    // 3 o'clock gives -90 and becomes 90, and 9 o'clock gives +90 and becomes 270
                    // in the else branch.
                    degree = -degree;
                }
                else
                {
                    degree = 360 - degree;
                }
                if(inputDown)
                {
                    lastDegree = degree;
                }
                float distanceToTop = Mathf.Abs(Mathf.DeltaAngle(0, degree));
                // The signs differ only when the shortest path from the last angle crosses 12
                // o'clock. For example, from 355 to 5, DeltaAngle is +10 but the raw difference is
                // -350. The dial then keeps its last angle, so it cannot wrap between 60 and 0
                // minutes. Within snapZone of the top, it snaps to 360 or 0 depending on the side
                // it was on.
                if(Mathf.Sign(Mathf.DeltaAngle(lastDegree, degree)) != Mathf.Sign(degree-lastDegree))
                {
                    degree = lastDegree;
                    if(distanceToTop <= snapZone)
                    {
                        if(degree > 180)
                        {
                            degree = 360;
                        }
                        else
                        {
                            degree = 0;
                        }
                    }
                }


               
                // Six degrees per minute makes a full turn 60 minutes: 90 degrees gives 15.
                time = degree / 6;
                int roundTime = Mathf.RoundToInt(time);
                if(roundTime >= 0)
                {
                    foreach(var timer in OtherTimers)
                    {
                        timer.SetTimer(roundTime);
                    }
                    SetTimer(roundTime);
                }

                TimerLoadingFill.fillAmount = ((float)roundTime)/60;
                lastDegree = degree;
            }
        }
        else
        {
            // When not pressed, the fill shows the remaining minutes out of 60, so 15 minutes left
            // fills a quarter.
            TimerLoadingFill.fillAmount = ((float)remainingTime.TotalMinutes) / 60;
        }

        
        TimeText.text = GetRemainingTime().ToString(@"mm\:ss");
        TimeText.text = GetRemainingTimeString();
    }

    private bool CheckIfScreenPositionIsInRectTransformCircle(Vector2 screenPosition, RectTransform deadZoneRect)
    {
        Vector2 localPos;
        //get local mouse position
        RectTransformUtility.ScreenPointToLocalPointInRectangle(deadZoneRect, screenPosition, null, out localPos);
        // The local point is measured from the rect's pivot and divided by half the rect size, so
        // the ellipse inscribed in the rect has radius 1. For a 100x100 rect, (30, 40) gives
        // magnitude 1 and counts as inside.
        Vector2 normedPos = localPos / (deadZoneRect.rect.size / 2);
        //if we aren't inside of the circle
        if(normedPos.magnitude > 1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Set the timer duration. It will stay withing our reset after the patient switches in case,
    /// that the patient loads the timer file.
    /// </summary>
    /// <param name="durationInMinutes"></param>
    public void SetTimer(int durationInMinutes)
    {
        // The minutes are also stored on the temporary player when one is loaded.
        if (Manager.Instance.TempPlayer != null)
        {
            if (Manager.Instance.TempPlayer.timerTime != durationInMinutes)
            {
                Manager.Instance.TempPlayer.timerTime = durationInMinutes;
            }
        }
        setTimeInSeconds = durationInMinutes * 60;
        timeLeftNormalized = 1;
        remainingTime = TimeSpan.FromMinutes(durationInMinutes);
        // Zero minutes leaves the timer NotSet, so dialling to 12 o'clock clears it instead of
        // starting a zero countdown.
        if (durationInMinutes != 0){
            State = TimerState.Set;
        } else {
            State = TimerState.NotSet;
        }
    }

    /// <summary>
    /// Unlike SetTimer, this writes nothing to the temporary player for this timer itself, though
    /// each other timer's SetTimer does.
    /// </summary>
    public void SetAllTimers(int durationInMinutes)
    {
        setTimeInSeconds = durationInMinutes * 60;
        timeLeftNormalized = 1;
        remainingTime = TimeSpan.FromMinutes(durationInMinutes);
        if (durationInMinutes != 0)
        {
            State = TimerState.Set;
        }
        else
        {
            State = TimerState.NotSet;
        }
        foreach (var timer in OtherTimers)
        {
            timer.SetTimer(durationInMinutes);
        }
    }
    
    private void StartTimer(){
        
        if(State == TimerState.Set) {
            State = TimerState.Running;
        }
    }

    private void PauseTimer() {

        if (State == TimerState.Running) {
            State = TimerState.Paused;
        }
    }

    private void ResetTimer() {
        PauseTimer();
        time = 0;
        SetTimer((int)time);
        State = TimerState.NotSet;
    }

    public void ResetAllTimer()
    {
        ResetTimer();
        foreach (var timer in OtherTimers)
        {
            timer.ResetTimer();
        }
    }

    private void AnimateTimer() {
        if(State == TimerState.Running) {
            TimerLoadingFillAnimation.enabled = true;
            TimerLoadingFillAnimation.transform.Rotate(new Vector3(0, 0, Time.deltaTime * 360));
        } else {
            TimerLoadingFillAnimation.enabled = false;
            TimerLoadingFillAnimation.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
	}

    public TimeSpan GetRemainingTime() {
        return remainingTime;
    }

    public string GetRemainingTimeString() {
        TimeSpan ts = GetRemainingTime();
        // TotalMinutes is used instead of the minutes part, so a full hour reads 60:00 rather than
        // 00:00, and 90 seconds reads 01:30.
        return string.Format("{0:D2}:{1:D2}", (int)ts.TotalMinutes, ts.Seconds);
    }
}
