/*
 * Holds one cadence rating, one de-load rating and a rating for each foot. The constructor gives
 * all of them the same moving-average queue size. UpdateRating works out the total load, then runs
 * the four updates in parallel and blocks until all of them finish.
 */
using System;
using System.Threading.Tasks;

/// <summary>
/// RatingSystem
/// Calculates the quality of the Gait and provides information about ...
/// - CadencePercentage
/// - DeLoadPercentage
///
/// ... if different rating variants are present
/// </summary>

[Serializable]
public class RatingSystem
{
    public CadenceCalculator CadenceCalculator;
    public DeLoadRating DeLoadRating;
    public FootRating LeftFootRating;
    public FootRating RightFootRating;
    public double totalLoad;
    /// <summary>
    /// Passed by ref, but an int can't be kept by reference in a field, so changing it later does
    /// not change the queue size the ratings already hold.
    /// </summary>
    public int movAvgQueueSize = 100;

    public RatingSystem()
    {
        this.CadenceCalculator = new CadenceCalculator(ref movAvgQueueSize);
        this.DeLoadRating = new DeLoadRating(ref movAvgQueueSize);
        this.LeftFootRating = new FootRating(true, ref movAvgQueueSize);
        this.RightFootRating = new FootRating(false, ref movAvgQueueSize);
    }

    public void UpdateRating(FootplateData footplateData, Sync sync, Sensors sensors, MoveStatus moveStatus, Cadence cadence)
    {
        // The weight support is added to the footplate load, so the de-load rating becomes
        // footplate load divided by the total. For example, 600 on the footplate plus 200 support
        // gives 0.75.
        this.totalLoad = footplateData.TotalFootplateLoad + sensors.WeightSupport;

        Task.WaitAll(
            Task.Run(() => { this.LeftFootRating.Update(footplateData, sync, sensors, moveStatus); }),
            Task.Run(() => { this.RightFootRating.Update(footplateData, sync, sensors, moveStatus); }),
            Task.Run(() => { this.DeLoadRating.Update(totalLoad, sensors.WeightSupport, sync.cycleValue); }),
            Task.Run(() => { this.CadenceCalculator.Update(cadence.CurrentSpeed, sync.cycleValue); })
            );
    }
}
