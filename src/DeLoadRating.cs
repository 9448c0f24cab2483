/*
 * Turns the total load and the unloaded share into a 0..1 rating and a takeover percentage, then
 * hands the rating to the shared rating base.
 */
using System;
using UnityEngine;

[Serializable]
public class DeLoadRating : RatingValue
{
    public int Score;
    public int RTWeightTakeoverInPercent;

    public DeLoadRating(ref int movAvgQueueSize) : base(ref movAvgQueueSize)
    {
        this.movAvgQueueSize = movAvgQueueSize;
    }

    // Execute every update for correct MovAvg
    public void Update(double totalLoad, double deLoad, int cyclePosition)
    {
        // A zero total gives 0 instead of dividing by zero, which then reads as a 100 percent
        // takeover.
        if (totalLoad != 0)
        {
            RTValue = Mathf.Clamp((float)(1 - (deLoad / totalLoad)), 0.0f, 1.0f);
        }
        else
        {
            RTValue = 0;
        }

        // Example: totalLoad 800 and deLoad 200 give RTValue 0.75 and 25 percent.
        RTWeightTakeoverInPercent = (int)((1.0f - RTValue) * 100.0f);

        CalcValues(cyclePosition);
    }
}
