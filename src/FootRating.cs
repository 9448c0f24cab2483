/*
 * Rates one foot. The constructor builds a position rating, a weight rating and a swing rating
 * that all get the same queue size. Update picks the left or right position, gait phase and load
 * from the footplate data. It then runs the three ratings on thread-pool tasks at the same time
 * and blocks until every one has finished.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

[Serializable]
public class FootRating
{
    public StancePositionRating stancePositionRating;
    public StanceWeightRating stanceWeightRating;
    public SwingRating swingRating;

    /// <summary>
    /// Fixed at construction; it decides which side's position, gait phase and load Update reads.
    /// </summary>
    private bool isLeft;

    public FootRating(bool isLeft, ref int movAvgQueueSize)
    {
        this.stancePositionRating = new StancePositionRating(ref movAvgQueueSize);
        this.stanceWeightRating = new StanceWeightRating(ref movAvgQueueSize);
        this.swingRating = new SwingRating(ref movAvgQueueSize);
        this.isLeft = isLeft;
    }

    internal void Update(FootplateData footplateData, Sync sync, Sensors sensors, MoveStatus moveStatus)
    {
        Vector2 footPosition = (isLeft) ? footplateData.LeftFootPosition : footplateData.RightFootPosition;
        int gaitPhase = (isLeft) ? footplateData.GaitPhaseLeftFoot : footplateData.GaitPhaseRightFoot;
        double footPlateLoad = (isLeft) ? footplateData.TotalLeftFootLoad : footplateData.TotalRightFootLoad;
        double totalLoad = footplateData.TotalFootplateLoad;

        // The three rating objects are separate instances, so each task writes only its own
        // object. If any task throws, Task.WaitAll rethrows the error wrapped in an
        // AggregateException.
        Task.WaitAll(
            Task.Run(() => { stancePositionRating.Update(footplateData.BodyPosition, footPosition, gaitPhase, sync.cycleValue); }),
            Task.Run(() => { stanceWeightRating.Update(totalLoad, footPlateLoad, gaitPhase, sync.cycleValue); }),
            Task.Run(() => { swingRating.Update(footplateData.TotalFootplateLoad, footPlateLoad, gaitPhase, sync.cycleValue); })
            );
    }
}
