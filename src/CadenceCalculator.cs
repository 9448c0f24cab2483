/*
 * Passes the current speed to the shared rating base as the real-time value, then runs CalcValues
 * for the cycle position.
 */
using System;

[Serializable]
public class CadenceCalculator : RatingValue
{
    public CadenceCalculator(ref int movAvgQueueSize) : base(ref movAvgQueueSize)
    {
        this.movAvgQueueSize = movAvgQueueSize;
    }

    public void Update(float speed, int cyclePosition)
    {
        this.RTValue = speed;
        CalcValues(cyclePosition);
    }
}
