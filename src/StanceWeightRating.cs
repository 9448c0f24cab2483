/*
 * Rates this footplate's share of the total load, but only in gait phases 101 to 106. Other phases
 * yield NaN, which CalcValues leaves out of both averages.
 */
using UnityEngine;

[System.Serializable]
public class StanceWeightRating : RatingValue
{
    public StanceWeightRating(ref int movAvgQueueSize) : base(ref movAvgQueueSize)
    {
        this.movAvgQueueSize = movAvgQueueSize;
    }

    public void Update(double totalLoad, double footPlateLoad, int gaitPhase, int cyclePosition)
    {
        if (gaitPhase >= 101 && gaitPhase <= 106)
        {
            // A footplate load of 300 with a total of 600 gives 0.5.
            RTValue = Mathf.Clamp01((float)(footPlateLoad / totalLoad));
        }
        else
        {
            RTValue = float.NaN;
        }

        CalcValues(cyclePosition);
    }
}
