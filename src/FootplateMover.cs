/*
 * Loads a semicolon-separated trajectory into per-row position and angle lists, indexed by the
 * cycle value from the manager's sync data. Each time that value changes while connected, the code
 * picks the row for the left plate and the row half a cycle later for the right plate. It then
 * restarts two coroutines that interpolate both plates toward those targets. Each interpolation
 * lasts as long as the gap since the previous change. The coroutine handles, the target array and
 * the elapsed-time counter are shared between Update and the coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Globalization;
using Unity.Mathematics;
using UnityEngine;

public class FootplateMover : MonoBehaviour
{
    [SerializeField] TextAsset TrajectoryData;

    [SerializeField] GameObject LeftFootPlateFront;
    [SerializeField] GameObject LeftFootPlateHeel;

    [SerializeField] GameObject RightFootPlateFront;
    [SerializeField] GameObject RightFootPlateHeel;

    [Range(-180, 180)]
    [SerializeField] int cycleValueOffset = 100;

    [Range(0, 0.4f)]
    [SerializeField] public float DistanceBetweenFootPlatesZAxis;

    private List<Vector3> Coor = new List<Vector3>();
    private List<Vector3> anglesHeel = new List<Vector3>();



    CultureInfo culture = CultureInfo.InvariantCulture;


    [SerializeField] int StartingCycleValue; //Value between 0 and 360

    [Range(-0.1f, 0.1f)]
    [SerializeField] float LerpTimeOffset;

    [Range(0, 1000)]
    [SerializeField] float PosMultiplikator;

    [Range(-1000, 1000)]
    [SerializeField] float PosOffset;

    private Manager manager;

    private Coroutine LeftFootUpdate;
    private Coroutine RightFootUpdate;
    private bool coRoutinesStarted;

    // Start is called before the first frame update
    void Start()
    {
        manager = Manager.Instance;
        if (TrajectoryData != null)
        {
            // Rows are stored in file order, so row n serves cycle value n. The file needs at
            // least 360 data rows.
            WriteToLists();

            // StartingCycleValue is used as an index without the offset or wrapping, so it must
            // lie within the loaded rows.
            PosAndRotValues = GetNextPositionsAndRotations(StartingCycleValue);
        }
        else
        {
            Debug.LogWarning("No trajectory .csv file found");
        }

        coRoutinesStarted = false;
        
    }

    private void WriteToLists()
    {

        foreach (string row in TrajectoryData.text.Split('\n'))
        {
            if (string.IsNullOrWhiteSpace(row))
            {
                continue;
            }

            string[] CoorValues = row.Split(';');
            // Column 0 is ignored. Columns 1 and 2 are divided by 1000, so "250" becomes 0.25.
            Coor.Add(new Vector3((float.Parse(CoorValues[1], culture) / 1000), (float.Parse(CoorValues[2], culture) / 1000), 0));

            float angle;
            // Negative angles are moved into 0–360, so -30 becomes 330. This matters for the
            // below-180 check on the front plate.
            if (float.Parse(CoorValues[3], culture) < 0)
            {
                angle = float.Parse(CoorValues[3], culture) + 360;
            }
            else
            {
                angle = float.Parse(CoorValues[3], culture);
            }

            anglesHeel.Add(new Vector3(0, 0, angle));

        }
    }

    private int currentCycleValue;
    private float timeSinceLastPackage;



    void Update()
    { 

        // Cycle values outside 0–359 are ignored, and so is a value that repeats the last one
        // handled.
        if (manager.ConnectionState == ConnectionState.Connected && manager.rgController.Sync.cycleValue >= 0 && manager.rgController.Sync.cycleValue <= 359 && currentCycleValue != manager.rgController.Sync.cycleValue)
        {
            currentCycleValue = manager.rgController.Sync.cycleValue;
            // With cycle value 300 and offset 100, the row used is Norm360(400) = 40.
            PosAndRotValues = GetNextPositionsAndRotations(Norm360(currentCycleValue + cycleValueOffset));


            // Both running coroutines are stopped so that no older interpolation keeps writing the
            // same transforms.
            if (coRoutinesStarted)
            {
                StopCoroutine(LeftFootUpdate);
                StopCoroutine(RightFootUpdate);
                coRoutinesStarted = false;
            }
            

            // The duration is the time since the last change. On the first change it is 0, so the
            // plates snap straight to the target.
            LeftFootUpdate = StartCoroutine(MoveOverSeconds(LeftFootPlateFront, LeftFootPlateHeel, PosAndRotValues[0, 0], PosAndRotValues[0, 1], timeSinceLastPackage));
            RightFootUpdate = StartCoroutine(MoveOverSeconds(RightFootPlateFront, RightFootPlateHeel, PosAndRotValues[1, 0], PosAndRotValues[1, 1], timeSinceLastPackage));

            coRoutinesStarted = true;
            timeSinceLastPackage = 0;
        }

        timeSinceLastPackage += Time.deltaTime;

    }

    private Vector3[,] PosAndRotValues;

    private Vector3[,] GetNextPositionsAndRotations(int CycleValue)
    {
        Vector3[,] PosAndRotValues = new Vector3[2, 2];

        // The plates are split evenly around zero on z. A distance of 0.2 gives -0.1 for the left
        // plate and +0.1 for the right plate.
        Vector3 posOffsetLeft = new Vector3(0, 0, -DistanceBetweenFootPlatesZAxis / 2);
        Vector3 posOffsetRight = posOffsetLeft * -1;

        PosAndRotValues[0, 0] = Coor[CycleValue] + posOffsetLeft;
        PosAndRotValues[0, 1] = anglesHeel[CycleValue];


        // The right plate trails by half a cycle. Row 40 pairs with row 220, and row 300 pairs
        // with row 120.
        int opCycleValue = Norm360(CycleValue + 180); //CycleValue for the opposite footplate

        PosAndRotValues[1, 0] = Coor[opCycleValue] + posOffsetRight;
        PosAndRotValues[1, 1] = anglesHeel[opCycleValue];

        return PosAndRotValues;

    }



    private int Norm360(int input)
    {
        // C#'s % keeps the sign of the dividend, so -20 % 360 is -20, which the next line turns
        // into 340.
        int remainder = input % 360;
        remainder = (remainder >= 0) ? remainder : remainder + 360;
        return remainder;

    }

    /// <summary>
    /// A single WaitForFixedUpdate instance is reused for every yield.
    /// </summary>
    WaitForFixedUpdate WaitForFixedUpdate = new WaitForFixedUpdate();

    public IEnumerator MoveOverSeconds(GameObject FootPlateFront, GameObject FootPlateHeel, Vector3 endPosition, Vector3 endRotation, float time)
    {
        endPosition *= PosMultiplikator;
        // After scaling, the axes are remapped. The trajectory's z (the plate spacing) becomes
        // local x, x plus PosOffset becomes local y, and y is dropped.
        endPosition = new Vector3(endPosition.z, endPosition.x + PosOffset, 0);

        // The offset is only applied when the duration outweighs it. With offset -0.02, a duration
        // of 0.05 becomes 0.03, but 0.01 stays 0.01.
        if (Mathf.Abs(time) > Mathf.Abs(LerpTimeOffset))
        {
            time += LerpTimeOffset;
        }

        float elapsedTime = 0;
        Vector3 startingPos = FootPlateHeel.transform.parent.localPosition;
        Vector3 startingRotHeel = FootPlateHeel.transform.localEulerAngles;
        Vector3 startingRotFront = FootPlateFront.transform.localEulerAngles;
        // If the duration is 0 or less, the loop is skipped and the assignments below snap the
        // plate to the target.
        while (elapsedTime < time)
        {

            FootPlateHeel.transform.parent.localPosition = Vector3.Lerp(startingPos, endPosition, (elapsedTime / time));
            FootPlateHeel.transform.localEulerAngles = new Vector3(0, 0, Mathf.LerpAngle(startingRotHeel.z, endRotation.z, (elapsedTime / time)));
            // The front part only follows angles below 180. Otherwise it keeps its current
            // rotation.
            if (endRotation.z < 180)
            {
                FootPlateFront.transform.localEulerAngles = new Vector3(0, 0, Mathf.LerpAngle(startingRotFront.z, endRotation.z, (elapsedTime / time)));
            }

            elapsedTime += Time.deltaTime;

            yield return WaitForFixedUpdate;
        }

        // Final assignments put the plate exactly on the target, since the last loop step stops
        // short of t = 1.
        FootPlateHeel.transform.parent.localPosition = endPosition;
        FootPlateHeel.transform.localEulerAngles = endRotation;
        if (endRotation.z < 180)
        {
            FootPlateFront.transform.localEulerAngles = endRotation;
        }
    }

    /// <summary>
    /// Sets the target immediately with the same front-plate rule, but without the scaling and axis
    /// remapping done in MoveOverSeconds.
    /// </summary>
    public void MoveAndRotateToDestination(GameObject FootPlateFront, GameObject FootPlateHeel, Vector3 Position, Vector3 Rotation)
    {
        FootPlateHeel.transform.parent.localPosition = Position;
        FootPlateHeel.transform.localEulerAngles = Rotation;
        if (Rotation.z < 180)
        {
            FootPlateFront.transform.localEulerAngles = Rotation;
        }
    }
}
