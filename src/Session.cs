/*
 * Holds one therapy session's summary figures and the per-tick samples behind them, and is
 * serializable for storage. CalculateAllData fills in the summary. The start time comes from the
 * first tick, and duration, steps and distance are copied from the shared tracking parameters. The
 * gait averages are means over all ticks, rounded to two decimals. The copy constructor copies the
 * summary values but shares the tick list with its source.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Session
{
    public DateTime sessionTime;
    public TimeSpan Duration;
    public float StepsWalkedSteps;
    public float DistanceWalkedM;
    public float AvgSpeedSteps;
    public float AvgWeightSupport;
    public float AvgTotalLegActivity;
    public float AvgLeftLegActivity;
    public float AvgRightLegActivity;
    public List<SessionTickData> SessionTickDataList;

    /// <summary>
    /// This is a value type, so an entry read from SessionTickDataList is a copy, and any change to
    /// it has to be written back to the list.
    /// </summary>
    public struct SessionTickData
    {
        /// <summary>
        /// TimeOfRecord of the SessionTick.
        /// </summary>
        public DateTime TimeOfRecord;

        /// <summary>
        /// Distance on track in meters.
        /// </summary>
        public float TrackDistance;

        /// <summary>
        /// Number of steps taken.
        /// </summary>
        public float NumberOfSteps;

        /// <summary>
        /// Speed in steps per second.
        /// </summary>
        public float SpeedSteps;

        /// <summary>
        /// Weight support value.
        /// </summary>
        public float WeightSupport;

        /// <summary>
        /// Total leg activity.
        /// </summary>
        public float TotalLegActivity;

        /// <summary>
        /// Activity of left leg.
        /// </summary>
        public float LeftLegActivity;

        /// <summary>
        /// Activity of right leg.
        /// </summary>
        public float RightLegActivity;
    }

    public Session()
    {
        sessionTime = new DateTime();
        Duration = new TimeSpan();
        DistanceWalkedM = 0;
        StepsWalkedSteps = 0;
        AvgSpeedSteps = 0;
        AvgWeightSupport = 0;
        AvgTotalLegActivity = 0;
        AvgLeftLegActivity = 0;
        AvgRightLegActivity = 0;
        SessionTickDataList = new List<SessionTickData>();
    }

    /// <summary>
    /// The tick list is assigned by reference, so ticks added through either session appear in
    /// both.
    /// </summary>
    public Session(Session previousSession)
    {
        sessionTime = previousSession.sessionTime;
        Duration = previousSession.Duration;
        DistanceWalkedM = previousSession.DistanceWalkedM;
        StepsWalkedSteps = previousSession.StepsWalkedSteps;
        AvgSpeedSteps = previousSession.AvgSpeedSteps;
        AvgWeightSupport = previousSession.AvgWeightSupport;
        AvgTotalLegActivity = previousSession.AvgTotalLegActivity;
        AvgLeftLegActivity = previousSession.AvgLeftLegActivity;
        AvgRightLegActivity = previousSession.AvgRightLegActivity;
        SessionTickDataList = previousSession.SessionTickDataList;
    }

    public void CalculateAllData()
    {
        // A null or empty list leaves every field as it was, including totals from an earlier
        // call.
        if (SessionTickDataList != null && SessionTickDataList.Count > 0)
        {
            sessionTime = SessionTickDataList[0].TimeOfRecord;
            // These three totals are read from the live tracking parameters at call time rather
            // than computed from the ticks, so calling this after ResetTherapyTracking would
            // record zeros.
            Duration = Manager.Instance.TrackingParameters.TherapyDuration;
            StepsWalkedSteps = Manager.Instance.TrackingParameters.TherapySteps;
            DistanceWalkedM = Manager.Instance.TrackingParameters.TherapyDistance;
            // The average fields are zeroed here because the loop below uses them as running sums.
            AvgSpeedSteps = 0;
            AvgWeightSupport = 0;
            AvgTotalLegActivity = 0;
            AvgLeftLegActivity = 0;
            AvgRightLegActivity = 0;
            for (int i = 0; i < SessionTickDataList.Count; i++)
            {
                AvgSpeedSteps += SessionTickDataList[i].SpeedSteps;
                AvgWeightSupport += SessionTickDataList[i].WeightSupport;
                AvgTotalLegActivity += SessionTickDataList[i].TotalLegActivity;
                AvgLeftLegActivity += SessionTickDataList[i].LeftLegActivity;
                AvgRightLegActivity += SessionTickDataList[i].RightLegActivity;
            }
            // Math.Round uses banker's rounding by default. For example, speeds of 1.0, 1.5 and
            // 1.2 sum to 3.7, divide by 3 to about 1.2333, and round to 1.23.
            AvgSpeedSteps = (float)Math.Round(AvgSpeedSteps / SessionTickDataList.Count, 2);
            AvgWeightSupport = (float)Math.Round(AvgWeightSupport / SessionTickDataList.Count, 2);
            AvgTotalLegActivity = (float)Math.Round(AvgTotalLegActivity / SessionTickDataList.Count, 2);
            AvgLeftLegActivity = (float)Math.Round(AvgLeftLegActivity / SessionTickDataList.Count, 2);
            AvgRightLegActivity = (float)Math.Round(AvgRightLegActivity / SessionTickDataList.Count, 2);
        }
    }
}
