/*
 * Rates the body's y position relative to the foot's during gait phases 101 to 106, clamping the
 * result to 0..1.
 */
using System;
using UnityEngine;

[Serializable]
public class StancePositionRating : RatingValue
{
    public StancePositionRating(ref int movAvgQueueSize) : base(ref movAvgQueueSize)
    {
        this.movAvgQueueSize = movAvgQueueSize;
    }

    // Executed every update, to have correct position informations
    public void Update(Vector2 bodyPosition, Vector2 footPosition, int gaitPhase, int cyclePosition)
    {
        if ((101 <= gaitPhase) && (gaitPhase <= 106))
        {
            // Example: a body y of 0.2 and a foot y of 0.4 give 0.5.
            RTValue = Mathf.Clamp(bodyPosition.y / footPosition.y, 0.0f, 1.0f);
        }
        else
        {
            // Outside that phase range the value is NaN, not 0, and it still goes through
            // CalcValues.
            RTValue = float.NaN;
        }

        CalcValues(cyclePosition);
    }
}
