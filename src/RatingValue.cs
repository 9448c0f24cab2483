/*
 * Smooths a per-frame rating sample in two ways: a moving average over the most recent valid
 * samples and an average over each completed cycle. Subclasses set RTValue, using NaN for frames
 * without a valid sample, and then call CalcValues with the current cycle position. A drop in that
 * position marks the start of a new cycle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class RatingValue
{
    public float RTValue;
    public float MovAvgValue;
    public float CycleValue;
    public int movAvgQueueSize;
    public Queue<float> movAvgQueue;
    public Queue<float> cycleValuesQueue;

    /// <summary>
    /// Starts at -1 so that the first call, at any position of zero or more, continues a cycle
    /// rather than closing one.
    /// </summary>
    private int lastCyclePos = -1;

    public RatingValue(ref int movAvgQueueSize)
    {
        this.movAvgQueueSize = movAvgQueueSize;
        movAvgQueue = new Queue<float>();
        cycleValuesQueue = new Queue<float>();
    }

    /// <summary>
    /// Calculate MovingAverage and average CycleValues of given RTValue.
    /// </summary>
    /// <param name="cyclePosition"></param>
    internal void CalcValues(int cyclePosition)
    {
        if (!Single.IsNaN(RTValue))
        {
            movAvgQueue.Enqueue(RTValue);
            if (movAvgQueue.Count > movAvgQueueSize)
                movAvgQueue.Dequeue();
        }

        //calc the moving average
        var count = 0;
        var summedUp = 0f;
        if (movAvgQueue.Count > 0)
            foreach (var value in movAvgQueue)
            {
                count++;
                summedUp += value;
            }
        if (count > 0)
        {
            // With a window of 3, the samples 0.2, 0.4 and 0.6 followed by 0.8 push out 0.2, which
            // gives an average of 0.6. An empty queue leaves the previous value in place.
            MovAvgValue = (summedUp / count);
        }

        //process values per cycle; only a lower position is a wrap to a new cycle
        if (cyclePosition >= lastCyclePos)
        {
            if (!Single.IsNaN(RTValue))
                cycleValuesQueue.Enqueue(RTValue);
        }
        else
        {
            //calc the cycle average
            count = 0;
            summedUp = 0f;
            if (cycleValuesQueue.Count > 0)
                foreach (var value in cycleValuesQueue)
                {
                    count++;
                    summedUp += value;
                }
            // With fewer than two samples, or a sum that is not positive, CycleValue keeps its
            // previous value, which starts at 0.
            if (summedUp > 0 && count > 1)
            {
                CycleValue = (summedUp / count);
            }
            if (Single.IsNaN(CycleValue))
                Debug.Log("CycleValue isNan!");

            //flush cycleValuesQueue
            cycleValuesQueue.Clear();
            if (!Single.IsNaN(RTValue))
                cycleValuesQueue.Enqueue(RTValue);
        }

        lastCyclePos = cyclePosition;
    }
}
