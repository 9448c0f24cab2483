/*
 * Maps each chart option of the two option enums to a triple: a member name of Session or of
 * Session.SessionTickData, a unit label, and a .NET custom numeric format string. The member names
 * come from nameof, so renaming a member changes the string with it, and a compile error appears
 * if a member is removed.
 */
using System;

/// <summary>
/// Gives the chart code, for a chosen option, the field to read, the unit shown after the value and
/// the number format; an option it does not know gives "" as field name.
/// </summary>
public static class CompareEnumsMatcher
{
    /// <summary>
    /// Used for the chart across sessions; Item1 names a member of Session, Item2 is the unit label
    /// and Item3 the format string, and each listed option maps to the member of the same name.
    /// </summary>
    public static Tuple<string, string, string> GetMatchedValuesToCompareAllSessionsOpt(CompareAllSessionsOptions option)
    {
        switch (option)
        {
            case CompareAllSessionsOptions.Duration:
                // Format "0" shows a whole number, so 12.6 prints as 13; "0.0" keeps one decimal,
                // so 12.34 prints as 12.3.
                return Tuple.Create(nameof(Session.Duration), "min", "0");
            case CompareAllSessionsOptions.StepsWalkedSteps:
                return Tuple.Create(nameof(Session.StepsWalkedSteps), "Steps", "0");
            case CompareAllSessionsOptions.DistanceWalkedM:
                return Tuple.Create(nameof(Session.DistanceWalkedM), "m", "0.0");
            case CompareAllSessionsOptions.AvgSpeedSteps:
                return Tuple.Create(nameof(Session.AvgSpeedSteps), "Steps/min", "0.0");
            case CompareAllSessionsOptions.AvgWeightSupport:
                return Tuple.Create(nameof(Session.AvgWeightSupport), "%", "0");
            case CompareAllSessionsOptions.AvgTotalLegActivity:
                return Tuple.Create(nameof(Session.AvgTotalLegActivity), "%", "0");
            case CompareAllSessionsOptions.AvgLeftLegActivity:
                return Tuple.Create(nameof(Session.AvgLeftLegActivity), "%", "0");
            case CompareAllSessionsOptions.AvgRightLegActivity:
                return Tuple.Create(nameof(Session.AvgRightLegActivity), "%", "0");
            default:
                // An option added to the enum without a case here lands in this branch.
                return Tuple.Create("", "", "");
        }
    }

    /// <summary>
    /// The same triple for the chart of one session, naming members of the nested
    /// Session.SessionTickData.
    /// </summary>
    public static Tuple<string, string, string> GetMatchedValuesToCompareOneSessionOpt(SessionDetailOptions option)
    {
        switch (option)
        {
            case SessionDetailOptions.TrackDistance:
                return Tuple.Create(nameof(Session.SessionTickData.TrackDistance), "m", "0.0");
            case SessionDetailOptions.NumberOfSteps:
                return Tuple.Create(nameof(Session.SessionTickData.NumberOfSteps), "Steps", "0");
            case SessionDetailOptions.SpeedSteps:
                return Tuple.Create(nameof(Session.SessionTickData.SpeedSteps), "Steps/min", "0.0");
            case SessionDetailOptions.WeightSupport:
                return Tuple.Create(nameof(Session.SessionTickData.WeightSupport), "%", "0");
            case SessionDetailOptions.TotalLegActivity:
                return Tuple.Create(nameof(Session.SessionTickData.TotalLegActivity), "%", "0");
            case SessionDetailOptions.LeftLegActivity:
                return Tuple.Create(nameof(Session.SessionTickData.LeftLegActivity), "%", "0");
            case SessionDetailOptions.RightLegActivity:
                return Tuple.Create(nameof(Session.SessionTickData.RightLegActivity), "%", "0");
            default:
                return Tuple.Create("", "", "");
        }
    }
}
