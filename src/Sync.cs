/*
 * Turns a three-float list into integer cycle fields: a rounded angle that resets to 0 at 360 or
 * above, plus a truncated duration and normed value. A NaN angle is logged and keeps the previous
 * value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Sync
{

    public int cycleValue;

    public int cycleDuration;

    public int normedCycleValue;




    public void UpdateSync(List<float> Sync)
    {
        if (Sync != null)
        {
            if (!float.IsNaN(Sync[0]))
            {
                // Math.Round defaults to round-half-to-even: 359.5 gives 360, then resets to 0,
                // while 358.5 gives 358.
                cycleValue = (int)Math.Round(Sync[0]);
                // Any value at or above 360 becomes 0, so 725 gives 0, not 5; negative values pass
                // through unchanged.
                if (cycleValue >= 360)
                {
                    cycleValue = 0;
                }

            }
            else
            {
                Debug.Log("Sync is NaN");
            }

            cycleDuration = (int)Sync[1];
            normedCycleValue = (int)Sync[2];
        }
        else
        {
            Debug.LogError("UpdateSync: No valid Sync List");
        }



    }
    public override string ToString()
    {
        return $"cycleValue: {cycleValue}, cycleDuration: {cycleDuration}, normedCycleValue: {normedCycleValue}";
    }
}
