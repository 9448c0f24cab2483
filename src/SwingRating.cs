/*
 * Rates the share of load that is off this footplate during gait phases 1 to 6. Other phases yield
 * NaN, so only the cycle position is recorded.
 */
using UnityEngine;

[System.Serializable]
public class SwingRating : RatingValue
{
    public SwingRating(ref int movAvgQueueSize) : base(ref movAvgQueueSize)
    {
        this.movAvgQueueSize = movAvgQueueSize;
    }

    public void Update(double totalFootplateLoad, double footPlateLoad, int gaitPhase, int cyclePosition)
    {
        if (gaitPhase >= 1 && gaitPhase <= 6)
        {
            // A total of 600 with 150 on this footplate gives 0.75.
            RTValue = Mathf.Clamp01((float)((totalFootplateLoad - footPlateLoad) / totalFootplateLoad));
        }
        else
        {
            RTValue = float.NaN;
        }

        CalcValues(cyclePosition);
    }
}
