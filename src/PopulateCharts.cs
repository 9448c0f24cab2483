using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Michsky.UI.ModernUIPack;

public class PopulateCharts : MonoBehaviour
{
    public enum tabType {CompareAllSessions, CompareOneSession};
    /// <summary>
    /// These shared default instances exist only so reflection can look up a field's type for the
    /// Y-axis labels, without needing real data.
    /// </summary>
    private static readonly Session referenceSession = new Session();
    private static readonly Session.SessionTickData referenceSessionTickData = new Session.SessionTickData();

    public tabType TabType;

    public GameObject XPrefabParentObject; //Object which is the parent object of where to Add X Prefabs
    public GameObject XPrefabToPopulate; //X Prefab which should be Added and is the parent for Property to which to add values to
    public GameObject YPrefabParentObject; //Object which is the parent object of where to Add Y Prefabs
    public GameObject YPrefabToPopulate; //Y Prefab which should be Added and is the parent for Property to which to add values to
    public GameObject SessionDetailsPanel; //Panel to which to link the created Prefabs to
    public int amountOfYDescriptions = 5; //amount which Y values should be created 
    public int maxNumberOfBars = 64;
    public bool oneXBarEveryTick;
    public float oneXBarEveryXMinutes = 5;

    public float maxAmountOfXDescriptions = 5; //Amount of Descriptions which should be created on the X-Axis of the Chart

    private List<GameObject> allXParentChildsArray = new List<GameObject>();
    private List<GameObject> allYParentChildsArray = new List<GameObject>();

    private List<Session.SessionTickData> sessionData = new List<Session.SessionTickData>();
    private int XArraySize; // Current Amount of Prefabs which are stored inside the Object
    private int YArraySize; // Current Amount of Prefabs which are stored inside the Object

    // Bool to detect if the values are being calculated
    private bool updateValuesRunning = false;

    // variables which Hold values to later be used by the next prefabs while they are calculating their values 
    string propertyName;
    string propertyFormat;
    string barXDescription;
    string CorrectAmount = "";
    string ValueSuffix;
    string XValue = "";
    string YValue = "";
    float maxValue;
    float barHeight;

    private void OnEnable()
    {
        // Check if inspector values have been set accordingly
        if (SessionDetailsPanel == null && TabType == tabType.CompareAllSessions)
        {
            Debug.LogWarning("You have not attached any PopupPrefab to" + this.name + ", if its intentional, ignore this message", this.gameObject);
        }

        if (XPrefabToPopulate == null)
        {
            Debug.LogWarning("You have not attached any Prefab to XPrefabToPopulate, please do so, aborting graph calculations.", this.gameObject);
            return;
        }

        if (XPrefabParentObject == null)
        {
            Debug.Log("XPrefabParentObject has not been chosen, please do so, aborting graph calculations.", this.gameObject);
            return;
        }

        if (YPrefabToPopulate == null)
        {
            Debug.LogWarning("You have not attached any Prefab to YPrefabToPopulate, please do so, aborting graph calculations.", this.gameObject);
            return;
        }

        if (YPrefabParentObject == null)
        {
            Debug.Log("YPrefabParentObject has not been chosen, please do so, aborting graph calculations.", this.gameObject);
            return;
        }

        if (TabType == tabType.CompareAllSessions)
        {
            // initialize all values that are need to fill Prefabs with calculated values
            UpdateValues();
        }

        // The subscriptions are made even for CompareOneSession, which draws nothing on enable and
        // waits for the first event. The early returns above skip them when a prefab or parent is
        // missing.
        SaveLoadManager.Instance.OnPlayerSave += UpdateValues;
        SaveLoadManager.Instance.OnDataLoad += CreateChartsAfterLoad;
        // Get notified if enum changed
        ConnectData.OnDropDownMenuAttributeChange += UpdateValues;
    }

    // Recreate Charts if Sessions from inventory have been loaded
    private void CreateChartsAfterLoad()
    {
        // A new list lets the one-session chart rebuild its data from the newly loaded session;
        // the old one may be the current session's own tick list, so it is not cleared.
        sessionData = new List<Session.SessionTickData>();
        StartCoroutine(InitializeAllValues());
    }

    // If ConnectClient gets new packages, update Prefabs values. If enum was changed, update X and Y values
    public void UpdateValues()
    {
        // A call made while a recalculation is still running is dropped, not queued, so data saved
        // during that time shows up only on the next trigger.
        if (updateValuesRunning)
        {
            return;
        }

        // The options chosen in TempPlayer are committed to CurrentPlayer before drawing, so both
        // players agree on the measure being charted.
        Manager.Instance.CurrentPlayer.compareAllSessionsOpt = Manager.Instance.TempPlayer.compareAllSessionsOpt;
        Manager.Instance.CurrentPlayer.SessionDetailsOpt = Manager.Instance.TempPlayer.SessionDetailsOpt;

        StartCoroutine(InitializeAllValues());
    }

    private IEnumerator InitializeAllValues()
    {
        updateValuesRunning = true;

        // Populate X and Y Axis and update values
        if (TabType == tabType.CompareAllSessions)
        {
            // An inactive chart leaves without drawing, but it releases the running flag so later
            // calls are not blocked.
            if (!this.gameObject.activeSelf)
            {
                updateValuesRunning = false;
                yield break;
            }

            if (Manager.Instance.CurrentPlayer.Sessions.Count == 0)
            {
                XArraySize = 0;
            }

            // order current sessions by sessionTime
            Manager.Instance.CurrentPlayer.Sessions = Manager.Instance.CurrentPlayer.Sessions.OrderBy(o => o.sessionTime).ToList();

            XArraySize = Manager.Instance.CurrentPlayer.Sessions.Count;
            YArraySize = amountOfYDescriptions;

            Tuple<string, string, string> getAllMatchedValues = CompareEnumsMatcher.GetMatchedValuesToCompareAllSessionsOpt(Manager.Instance.TempPlayer.compareAllSessionsOpt);

            propertyName = getAllMatchedValues.Item1;
            ValueSuffix = getAllMatchedValues.Item2;
            propertyFormat = getAllMatchedValues.Item3;

            maxValue = UtilityScripts.GetMaxValueFromPropertyNameAndCollection(propertyName, Manager.Instance.CurrentPlayer.Sessions);
        }

        if (TabType == tabType.CompareOneSession)
        {
            if(Manager.Instance.CurrentPlayer.Sessions.Count == 0)
            {
                XArraySize = 0;
            }

            if (!oneXBarEveryTick)
            {
                XArraySize = Manager.Instance.CurrentSession.SessionTickDataList.Count;

                // Halving keeps the bar count at or below maxNumberOfBars. When it starts above
                // the limit, it ends between half the limit and the limit. Example: 170 ticks with
                // 64 max gives 85, then 42.
                while (XArraySize > maxNumberOfBars)
                {
                    XArraySize /= 2;
                }
            } else
            {
                // variable is set so that each Tick has its own bar, current Ticks per Round: 170
                XArraySize = Manager.Instance.CurrentSession.SessionTickDataList.Count;
            }

            YArraySize = amountOfYDescriptions;

            // this variable has nothing to do with actual datasets and is just here because after a user creates a session, the currentSession is set and that triggers updateValues which then goes over this code again. Better solution could be to wait until all data has been send and when so trigger a callback
            // Data of another session (one saved since) has another bar count and is taken anew.
            if (Manager.Instance.CurrentSession.sessionTime != new DateTime() && sessionData.Count != XArraySize)
            {
                if (!oneXBarEveryTick)
                {
                    // Spawn X Values of Chart on other Thread so that main Thread doesn't freeze, then do the rest while waiting for thread to be done
                    Task calculateOnOtherThread = Task.Factory.StartNew(() =>
                    {
                        // gets prepared SessionTickData, not projected onto maxBars to keep charts in group & can then be further chosen
                        return sessionData = UtilityScripts.GetSessionTickDataForOneSessionChartFormat(Manager.Instance.CurrentSession, maxNumberOfBars);
                    });

                    // Wait until local thread is done
                    yield return new WaitUntil(() => calculateOnOtherThread.IsCompleted);
                } else
                {
                    // all ticks should be set in the bar chart as a bar
                    sessionData = Manager.Instance.CurrentSession.SessionTickDataList;
                }
            }



            Tuple<string, string, string> getAllMatchedValues = CompareEnumsMatcher.GetMatchedValuesToCompareOneSessionOpt(Manager.Instance.TempPlayer.SessionDetailsOpt);


            propertyName = getAllMatchedValues.Item1;
            ValueSuffix = getAllMatchedValues.Item2;
            propertyFormat = getAllMatchedValues.Item3;

            maxValue = UtilityScripts.GetMaxValueFromPropertyNameAndCollection(propertyName, sessionData);
        }

        // Yielding between stages spreads the X and Y rebuilds over separate frames.
        yield return null;

        // Once X values have been calculated, Populate Tabs Method gets called
        PopulateTabs("X", ref allXParentChildsArray, XPrefabParentObject, XPrefabToPopulate, XArraySize);

        yield return null;

        // Once Y Values have been calculated, PopulateTabsMethod gets called
        PopulateTabs("Y", ref allYParentChildsArray, YPrefabParentObject, YPrefabToPopulate, YArraySize);

        yield return null;

        // The flag is cleared only after both axes are done, so UpdateValues calls are ignored for
        // the whole run.
        updateValuesRunning = false;
    }

    private void PopulateTabs(string chartAxis, ref List<GameObject> allParentsChildArray, GameObject PrefabParentObject, GameObject PrefabToPopulate, int arraySize)
    {
        // Get all childs of Prefab Parent Object, members of allParentsChildArray are the prefabs which should be populated
        allParentsChildArray.Clear();
        // The child count is taken before the loop, so prefabs instantiated during the loop are
        // not counted as surplus.
        int originalBarAmount = PrefabParentObject.transform.childCount;
        for (int i = 0; i < originalBarAmount; i++)
        {
            allParentsChildArray.Add(PrefabParentObject.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < arraySize; i++)
        {
            // An index past the end of the list throws, and the catch then instantiates one more
            // prefab and retries the same index. This way the list grows only as far as arraySize
            // needs. Other exceptions from UpdateExistingGOs are not retried.
            try
            {
                // Try to populate each prefab with values, catch if there aren't enough prefabs in the array (Create prefab accordingly)
                UpdateExistingGOs(i, ref allParentsChildArray, chartAxis);
            }
            catch (ArgumentOutOfRangeException) when (i >= allParentsChildArray.Count)
            {
                // Populate tabs must create new Objects, since not all are already instantiated in the Object
                allParentsChildArray.Add(UtilityScripts.InstantiateAndParentNewGO(PrefabParentObject, PrefabToPopulate));

                // Since temporary object has been populated inside the Array, readjust
                UpdateExistingGOs(i,  ref allParentsChildArray, chartAxis);
            } 
        }

        // if there are more objects than needed, delete the ones which ain't needed
        if (originalBarAmount > arraySize)
        {
            // Surplus children are only disabled, not destroyed. They remain in the hierarchy and
            // are counted again by childCount on the next pass.
            for (int i = 0; i < originalBarAmount - arraySize; i++)
            {
                UtilityScripts.DisableGOChildInHierarchyAtIndex(PrefabParentObject, i);
                allParentsChildArray.RemoveAt(allParentsChildArray.Count - 1);
            }

        }

        // Set Charts to display beginning at the newer Objects
        if (TabType == tabType.CompareAllSessions)
        {
            // A normalized position of 1 scrolls fully right, which shows the newest sessions
            // because they are sorted last.
            this.GetComponentInChildren<ScrollRect>().horizontalNormalizedPosition = 1;
        }

        UtilityScripts.FindButtonsInGOAndInitializeTheirScrollRect(PrefabParentObject);
    }

    private void UpdateExistingGOs(int i, ref List<GameObject> allParentChildsArray, string chartAxis)
    {
        if (TabType == tabType.CompareAllSessions)
        {
            // Compare All Sessions Tab
            if (chartAxis == "X")
            {
                AssignAllSessionXValues(i);
                allParentChildsArray[i].GetComponent<XChartBarAllSessions>().SetAllDataOnTab(Manager.Instance.CurrentPlayer.Sessions[i], CorrectAmount, XValue, barHeight);
            }
            else if (chartAxis == "Y")
            {
                // The reference instance is read only so its field type tells AssignAllYValues
                // whether to format TimeSpans or plain numbers. The labels themselves are derived
                // from maxValue.
                AssignAllYValues(i, (propertyName != "") ? referenceSession.GetType().GetField(propertyName).GetValue(referenceSession) : null);
                allParentChildsArray[i].GetComponent<YChartValues>().SetAllDataOnTab(Manager.Instance.CurrentSession, YValue);
            }
        }
        else if (TabType == tabType.CompareOneSession)
        {
            // Compare One Session Tab
            if (chartAxis == "X")
            {
                AssignOneSessionXValues(i);
                allParentChildsArray[i].GetComponent<XChartBarOneSession>().SetAllDataOnTab(Manager.Instance.CurrentSession, CorrectAmount, XValue, barHeight);
            }
            else if (chartAxis == "Y")
            {
                AssignAllYValues(i, (propertyName != "") ? referenceSessionTickData.GetType().GetField(propertyName).GetValue(referenceSessionTickData) : null);
                allParentChildsArray[i].GetComponent<YChartValues>().SetAllDataOnTab(Manager.Instance.CurrentSession, YValue);
            }
        }
   

        // Insert Panel to Open on Click into Prefab Component(s)
        if (SessionDetailsPanel != null && chartAxis == "X")
        {
            // Only the X bars get the panel to open on click. The Y labels have no PanelHandler
            // lookup.
            allParentChildsArray[i].GetComponentInChildren<PanelHandler>().PanelToHandle = SessionDetailsPanel.GetComponent<Panel>();
        }

        // Reused prefabs may have been disabled by an earlier, shorter pass, so each one is
        // switched back on here.
        allParentChildsArray[i].gameObject.SetActive(true);
    }

    private void AssignAllSessionXValues(int i)
    {
        var CurrentSessions = Manager.Instance.CurrentPlayer.Sessions;

        // all sessions
        var dateTime = CurrentSessions[i].sessionTime;
        barXDescription = dateTime.Day.ToString("00") + "." + dateTime.Month.ToString("00") + "-" + dateTime.Hour.ToString("00") + ":" + dateTime.Minute.ToString("00");

        // If there is no property selected, return default y val
        if (propertyName == "")
        {
            // With no measure selected, the bar is flattened and labelled "Error". CorrectAmount
            // keeps its previous value.
            barHeight = 0;
            XValue = "Error";
            return;
        }

        dynamic value = CurrentSessions[i].GetType().GetField(propertyName).GetValue(CurrentSessions[i]);

        if (value is TimeSpan)
        {
            CorrectAmount = ((int)value.TotalMinutes).ToString("00") + ":" + value.Seconds.ToString("00");
            // TimeSpan measures are compared in milliseconds, so maxValue must come from the same
            // unit for heights to match.
            value = (float)value.TotalMilliseconds;
        } else
        {
            // Every non-TimeSpan field is converted to float, so int counters scale the same way
            // as float measures.
            value = Convert.ToSingle(value); // This is only for NumberOfCrashes Variable since its declared as a int but needs to be float 

            // format variables which are of format ms (0) and k (0.0), so there is no need for a comma or dot (since it cuts off the end)
            CorrectAmount = value.ToString(propertyFormat);
        }

        // If maxValue is 0, the ratio is NaN when value is also 0 and infinite otherwise. The NaN
        // check here and the infinity check below both fall back to a bar height of 0. Example: a
        // parent 300 px high, with maxValue 1200 and value 600, gives a bar 150 px high.
        if (!Single.IsNaN(XPrefabParentObject.GetComponent<RectTransform>().rect.height / maxValue * value))
        {
            // Calculate pixels per ms, then multiply by ms - adds extra space to be not compare for example one 9k and one 1k but with 1 ms nothing
            barHeight = XPrefabParentObject.GetComponent<RectTransform>().rect.height / maxValue * (float)value;
        } else
        {
            barHeight = 0;
        }

        if (barHeight == Mathf.NegativeInfinity || barHeight == Mathf.Infinity)
        {
            barHeight = 0;
        }

        XValue = barXDescription;
    }

    private void AssignOneSessionXValues(int i)
    {
        // If there is no property selected, return default y val
        if (propertyName == "")
        {
            barHeight = 0;
            XValue = "Error";
            return;
        }

        Session currentSession = Manager.Instance.CurrentSession;

        // sessionData[i] must exist for every i below XArraySize, because the bar index reads it
        // directly.
        dynamic value = sessionData[i].GetType().GetField(propertyName).GetValue(sessionData[i]);

        if (value is TimeSpan)
        {
            CorrectAmount = ((int)value.TotalMinutes).ToString("00") + ":" + value.Seconds.ToString("00");
            value = (float)value.TotalMilliseconds;
        }
        else
        {
            value = Convert.ToSingle(value); // This is only for NumberOfCrashes Variable since its declared as a int but needs to be float 

            // format variables which are of format ms (0) and k (0.0), so there is no need for a comma or dot (since it cuts off the end)
            CorrectAmount = value.ToString(propertyFormat);
        }

        TimeSpan middleTimeOfBars = new TimeSpan(((sessionData[i].TimeOfRecord - currentSession.SessionTickDataList[0].TimeOfRecord) + (sessionData[i].TimeOfRecord - currentSession.SessionTickDataList[0].TimeOfRecord)).Ticks / 2);

        float tickDifferenceInMilliseconds = (float)(sessionData[i].TimeOfRecord - sessionData[Math.Max(i - 1, 0)].TimeOfRecord).TotalMilliseconds;


        float XValueTimePassedInMilliseconds = (float)(sessionData[i].TimeOfRecord - currentSession.SessionTickDataList[0].TimeOfRecord).TotalMilliseconds;

        // Check if tick in milliseconds has passed one Minute since the bar before; the first bar
        // starts the count
        if(i == 0 || ((Int32)XValueTimePassedInMilliseconds % 60000) < tickDifferenceInMilliseconds)
        {
            XValue = ((int)middleTimeOfBars.TotalMinutes).ToString("00") + ":" + middleTimeOfBars.Seconds.ToString("00");
        }
        else
        {
            XValue = "";
        }

        if (!Single.IsNaN(XPrefabParentObject.GetComponent<RectTransform>().rect.height / maxValue * (float)value))
        {
            // Calculate pixels per ms, then multiply by ms - adds extra space to be not compare for example one 9k and one 1k but with 1 ms nothing
            barHeight = XPrefabParentObject.GetComponent<RectTransform>().rect.height / maxValue * (float)value;
        }
        else
        {
            barHeight = 0;
        }


        // This catches a nonzero value divided by a maxValue of 0, which the NaN check above lets
        // through.
        if (barHeight == Mathf.NegativeInfinity || barHeight == Mathf.Infinity)
        {
            barHeight = 0;
        }
    }

    private void AssignAllYValues(int i, dynamic value)
    {
        // A null value means no measure is selected, which happens when propertyName is empty.
        if (propertyName == "" || value == null)
        {
            YValue = "Error";
            return;
        }

        if (value is TimeSpan)
        {
            // Label i=0 is the top of the axis, and each further label steps down by maxValue /
            // YArraySize. Example: maxValue 1000 with 5 labels gives 1000, 800, 600, 400 and 200,
            // with no 0 label.
            value = TimeSpan.FromMilliseconds((maxValue / YArraySize * (YArraySize - i)));

            YValue = ((int)value.TotalMinutes).ToString("00") + ":" + value.Seconds.ToString("00");
        }
        else
        {
            // This uses the same stepping as the TimeSpan case, written as a whole number.
            YValue = (maxValue / YArraySize * (YArraySize - i)).ToString("0");
        }

        YValue = YValue + " " + ValueSuffix;
    }

    // Before closing the game unsubscribe from events in order to avoid errors
    void OnDisable()
    {
        // These removals mirror the subscriptions made in OnEnable, so a disabled chart stops
        // redrawing and handlers are not added twice on re-enable.
        SaveLoadManager.Instance.OnPlayerSave -= UpdateValues;
        SaveLoadManager.Instance.OnDataLoad -= CreateChartsAfterLoad;
        ConnectData.OnDropDownMenuAttributeChange -= UpdateValues;
        // A redraw cut short by the disable has stopped, so the next enable draws again.
        updateValuesRunning = false;
    }

}
