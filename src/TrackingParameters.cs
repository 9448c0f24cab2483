/*
 * Accumulates therapy duration, steps and distance while the device is connected and its drive is
 * on, turning device counters that may restart into running totals. Each Update also writes the
 * formatted totals into the outgoing client message, whether or not tracking ran.
 * ResetTherapyTracking clears both the totals and the baselines.
 */
using System;
using UnityEngine;


[Serializable]
public class TrackingParameters
{
    public TimeSpan TherapyDuration;
    [SerializeField]
    public string TherapyDurationString;
    [SerializeField]
    public int TherapySteps;
    [SerializeField]
    public float TherapyDistance;
    private int deltaSteps;
    private float deltaDistance;
    private int oldTherapySteps;
    private float oldTherapyDistance;

    public TrackingParameters()
    {
        TherapyDuration = TimeSpan.Zero;
        TherapyDurationString = "00:00";
        TherapySteps = 0;
        TherapyDistance = 0;
        // A baseline of -1 means no reading yet, so the first reading after construction or a
        // reset only sets the baseline and adds nothing.
        oldTherapyDistance = -1;
        oldTherapySteps = -1;
    }

    public void Update()
    {
        if (Manager.Instance.ConnectionState == ConnectionState.Connected && Manager.Instance.clientMessage.GetDrv1On())
        {
            // Adds only this frame's time, so the duration grows only on frames where the
            // condition above holds.
            TherapyDuration = TherapyDuration.Add(TimeSpan.FromSeconds(Time.deltaTime));
            TrackingData trackingData = Manager.Instance.rgController.TrackingData;

            if (oldTherapySteps != trackingData.NumberOfSteps)
            {
                if (oldTherapySteps != -1)
                {
                    deltaSteps = trackingData.NumberOfSteps - oldTherapySteps;
                    if (deltaSteps > 0)
                        TherapySteps = TherapySteps + deltaSteps;
                    else if (deltaSteps < 0)
                    {
                        // A lower counter value is taken as a restart from zero, so the whole new
                        // value is added. An old count of 120 followed by 5 adds 5.
                        TherapySteps = TherapySteps + trackingData.NumberOfSteps;
                        deltaSteps = trackingData.NumberOfSteps;
                    }
                }
            }
            // Distance is counted every frame, since it also grows between steps.
            if (oldTherapyDistance >= 0)
            {
                deltaDistance = trackingData.TrackDistance - oldTherapyDistance;
                if (deltaDistance > 0)
                    TherapyDistance = TherapyDistance + deltaDistance;
                else if (deltaDistance < 0)
                {
                    TherapyDistance = TherapyDistance + trackingData.TrackDistance;
                    deltaDistance = trackingData.TrackDistance;
                }
            }
            oldTherapySteps = trackingData.NumberOfSteps;
            oldTherapyDistance = trackingData.TrackDistance;
        }
        // The mm\:ss format shows only the minutes component, so 1:05:30 displays as 05:30.
        TherapyDurationString = TherapyDuration.ToString("mm\\:ss");
        Manager.Instance.clientMessage.Lnk.Tr[0] = TherapyDurationString;
        Manager.Instance.clientMessage.Lnk.Tr[1] = TherapySteps.ToString();
        Manager.Instance.clientMessage.Lnk.Tr[2] = TherapyDistance.ToString("0.0");
    }

    public void ResetTherapyTracking()
    {
        TherapyDuration = TimeSpan.Zero;
        TherapySteps = 0;
        TherapyDistance = 0;
        oldTherapySteps = -1;
        oldTherapyDistance = -1;
    }
}
