/*
 * Unpacks a flat list of footplate floats into a body position with total load, plus a position,
 * load and gait phase for each foot. It then rebuilds two parallel arrays ordered left foot, right
 * foot, body. A position pair containing NaN is logged and skipped, so that position keeps its
 * previous value; loads and phases are copied as given.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FootplateData
{
    public Vector2 BodyPosition;
    public float TotalFootplateLoad;
    public Vector2 LeftFootPosition;
    public float TotalLeftFootLoad;
    public int GaitPhaseLeftFoot;
    public Vector2 RightFootPosition;
    public float TotalRightFootLoad;
    public int GaitPhaseRightFoot;

    public Vector2[] Positions;
    public float[] Loads;



    /// <summary>
    /// Reads FP[0] through FP[10], so a list shorter than eleven entries throws. The layout is 0–1
    /// body x,y; 2 total load; 3–5 left x,y,load; 6 left phase; 7–9 right x,y,load; 10 right phase.
    /// </summary>
    public void UpdateFPData(List<float> FP)
    {

        if (float.IsNaN(FP[0]) | float.IsNaN(FP[1]))
        {
            Debug.Log(ToString() + ": NaN in BodyPosition");
        }
        else
        {
            BodyPosition = new Vector2(FP[0], FP[1]);
        }



        TotalFootplateLoad = FP[2];

        if (float.IsNaN(FP[3]) | float.IsNaN(FP[4]))
        {
            Debug.Log(ToString() + ": NaN in LeftFootPosition");
        }
        else
        {
            LeftFootPosition = new Vector2(FP[3], FP[4]);
        }

        TotalLeftFootLoad = FP[5];
        // The cast truncates toward zero, e.g. 2.9 becomes phase 2.
        GaitPhaseLeftFoot = (int)FP[6];


        if (float.IsNaN(FP[7]) | float.IsNaN(FP[8]))
        {
            Debug.Log(ToString() + ": NaN in RightFootPosition");
        }
        else
        {
            RightFootPosition = new Vector2(FP[7], FP[8]);
        }

        TotalRightFootLoad = FP[9];
        GaitPhaseRightFoot = (int)FP[10];

        // Fresh arrays are allocated on each update, so Positions[i] always pairs with Loads[i];
        // references taken before this call keep the older values.
        Positions = new Vector2[]{LeftFootPosition, RightFootPosition, BodyPosition};
        Loads = new float[] { TotalLeftFootLoad, TotalRightFootLoad, TotalFootplateLoad};


    }


    public override string ToString()
    {
        return $"BodyPosition: {BodyPosition}, TotalFootplateLoad: {TotalFootplateLoad}, \n" +
            $"LeftFootPosition: {LeftFootPosition}, TotalLeftFootLoad: {TotalLeftFootLoad}, GaitPhaseLeftFoot: {GaitPhaseLeftFoot}, \n" +
            $"RightFootPosition: {RightFootPosition}, TotalRightFootLoad: {TotalRightFootLoad}, GaitPhaseRightFoot: {GaitPhaseRightFoot}";
    }
}
