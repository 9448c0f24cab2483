/*
 * Draws a bar chart of the player's most recent sessions for one chosen field, with one bar per
 * session along X and evenly spaced value labels along Y. A redraw runs as a coroutine. It starts
 * on enable, on player save, on a dropdown attribute change and after data load. Each redraw trims
 * and sorts the sessions, resolves the field name, suffix and format from the player's compare
 * option, and gets a scale maximum. It then fills the X and Y parents by reusing their children
 * and instantiating more as needed. Per-bar and per-label results pass through shared fields that
 * are written just before each tab is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PopulateAllSessionsChart : MonoBehaviour
{

    public GameObject XPrefabParentObject;

    public GameObject XPrefabToPopulate;

    public GameObject YPrefabParentObject;

    public GameObject YPrefabToPopulate;

    /// <summary>
    /// Number of Y labels drawn, spaced evenly from maxValue downwards.
    /// </summary>
    public int amountOfYDescriptions = 5;

    /// <summary>
    /// Rebuilt on every redraw from the current player's sessions, so edits made here in the
    /// Inspector do not last.
    /// </summary>
    public List<Session> SessionsToDisplay;

    /// <summary>
    /// Zero shows all sessions; otherwise only the last this many in list order are kept.
    /// </summary>
    public int nmbrOfLastSessions = 5;

    /// <summary>
    /// Default instance read only to learn the chosen field's runtime type for the Y labels, never
    /// a real session's value.
    /// </summary>
    private static readonly Session referenceSession = new Session();

    private static readonly Session.SessionTickData referenceSessionTickData = new Session.SessionTickData();

    // Array to store the GameObject Childs of the Parent
    private List<GameObject> allXParentChildsArray = new List<GameObject>();

    private List<GameObject> allYParentChildsArray = new List<GameObject>();

    private List<Session.SessionTickData> sessionData = new List<Session.SessionTickData>();

    private int XArraySize = 0;
    private int YArraySize = 0;

    /// <summary>
    /// Set while InitializeAllValues runs so UpdateValues does not start a second overlapping
    /// redraw.
    /// </summary>
    private bool updateValuesRunning = false;

    private string propertyName;
    private string propertyFormat;

    /// <summary>
    /// Formatted value of the bar being filled, overwritten for every bar before it is handed to
    /// its tab.
    /// </summary>
    private string CorrectAmount = "";
    private string XValue = "";
    private string YValue = "";

    private string barXDescription;

    private string ValueSuffix;

    /// <summary>
    /// Scale top for the chosen field; for TimeSpan fields it is compared against milliseconds.
    /// </summary>
    private float maxValue = 0;

    private float barHeight = 0;


    private void OnEnable()
    {
        // Check if prefab is attached and Parent porpulated
        if (XPrefabToPopulate == null)
        {
            // Returning here also skips the event subscriptions below, so a misconfigured chart
            // never redraws.
            Debug.LogWarning("You have not attached any Prefab to XPrefabToPopulate, please do so, aborting graph calculations.", gameObject);
            return;
        }

        if (XPrefabParentObject == null)
        {
            Debug.Log("XPrefabParentObject has not been chosen, please do so, aborting graph calculations.", gameObject);
            return;
        }

        if (YPrefabToPopulate == null)
        {
            Debug.LogWarning("You have not attached any Prefab to YPrefabToPopulate, please do so, aborting graph calculations.", gameObject);
            return;
        }

        if (YPrefabParentObject == null)
        {
            Debug.Log("YPrefabParentObject has not been chosen, please do so, aborting graph calculations.", gameObject);
            return;
        }
        UpdateValues();

        // Subscribed after the first redraw has been started; OnDisable removes these handlers
        // again.
        SaveLoadManager.Instance.OnPlayerSave += UpdateValues;
        SaveLoadManager.Instance.OnDataLoad += CreateChartsAfterLoad;
        ConnectData.OnDropDownMenuAttributeChange += UpdateValues;
    }

    private void CreateChartsAfterLoad()
    {
        // Unlike UpdateValues, this path does not check updateValuesRunning before starting a
        // redraw.
        sessionData.Clear();
        StartCoroutine(InitializeAllValues());

    }

    public void UpdateValues()
    {
        if (updateValuesRunning == true)
        {
            return;
        }
        // Copies the options chosen on TempPlayer onto CurrentPlayer before drawing, so the chart
        // reflects the pending selection.
        Manager.Instance.CurrentPlayer.compareAllSessionsOpt = Manager.Instance.TempPlayer.compareAllSessionsOpt;
        Manager.Instance.CurrentPlayer.SessionDetailsOpt = Manager.Instance.TempPlayer.SessionDetailsOpt;
        StartCoroutine(InitializeAllValues());
    }

    private IEnumerator InitializeAllValues()
    {
        updateValuesRunning = true;

        // Copy of the list, so trimming and sorting never change the player's own sessions.
        SessionsToDisplay = new List<Session>(Manager.Instance.CurrentPlayer.Sessions);
        if (SessionsToDisplay.Count == 0)
        {
            XArraySize = 0;
        }

        if (nmbrOfLastSessions != 0 && SessionsToDisplay.Count >= nmbrOfLastSessions)
        {
            // Removes from the front: with 8 sessions and a limit of 5, the first 3 entries go and
            // the last 5 stay; with fewer than 5, all are kept.
            SessionsToDisplay.RemoveRange(0, (SessionsToDisplay.Count - nmbrOfLastSessions));
        }

        // Order descending: first comes last session
        SessionsToDisplay = SessionsToDisplay.OrderByDescending(o => o.sessionTime).ToList();

        XArraySize = SessionsToDisplay.Count;
        YArraySize = amountOfYDescriptions;

        Tuple<string, string, string> matchedProperties = CompareEnumsMatcher.GetMatchedValuesToCompareAllSessionsOpt(Manager.Instance.TempPlayer.compareAllSessionsOpt);
        propertyName = matchedProperties.Item1;
        ValueSuffix = matchedProperties.Item2;
        propertyFormat = matchedProperties.Item3;

        maxValue = UtilityScripts.GetMaxValueFromPropertyNameAndCollection(propertyName, SessionsToDisplay);
        // Each yield spreads the work over separate frames.
        yield return null;

        PopulateTabs("X", ref allXParentChildsArray, XPrefabParentObject, XPrefabToPopulate, XArraySize);
        yield return null;
        PopulateTabs("Y", ref allYParentChildsArray, YPrefabParentObject, YPrefabToPopulate, YArraySize);
        yield return null;

        updateValuesRunning = false;
    }

    private void PopulateTabs(string chartAxis, ref List<GameObject> allParentsChildArray, GameObject PrefabParentObject, GameObject PrefabToPopulate, int arraySize)
    {
        allParentsChildArray.Clear();

        // Existing children are reused as a pool before anything new is instantiated.
        int prefabChildCount = PrefabParentObject.transform.childCount;
        for (int i = 0; i < prefabChildCount; i++)
        {
            allParentsChildArray.Add(PrefabParentObject.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < arraySize; i++)
        {
            // Index i past the existing children throws in UpdateExistingGOs; the catch then
            // instantiates one new child and retries, so the pool grows only as far as needed.
            // Other errors are not retried.
            try
            {
                UpdateExistingGOs(i, ref allParentsChildArray, chartAxis);
            }
            catch (ArgumentOutOfRangeException) when (i >= allParentsChildArray.Count)
            {
                // Beware: type of allParentsChildArray must be passed as ref, 
                // NOT the whole allXParentsChildArray, since we would pass just a copy of
                // the List without parenting the created GO to the parent
                allParentsChildArray.Add(UtilityScripts.InstantiateAndParentNewGO(PrefabParentObject, PrefabToPopulate));
                UpdateExistingGOs(i, ref allParentsChildArray, chartAxis);
            }
        }

        // Surplus children are hidden rather than destroyed. The loop runs prefabChildCount -
        // arraySize times, each pass disabling the child at the loop index and dropping the list's
        // last entry.
        if (prefabChildCount > arraySize)
        {
            for (int i = 0; i < prefabChildCount - arraySize; i++)
            {
                UtilityScripts.DisableGOChildInHierarchyAtIndex(PrefabParentObject, i);
                allParentsChildArray.RemoveAt(allParentsChildArray.Count - 1);
            }
        }

        UtilityScripts.FindButtonsInGOAndInitializeTheirScrollRect(PrefabParentObject);


    }

    private void UpdateExistingGOs(int i, ref List<GameObject> allParentChildsArray, string chartAxis)
    {
        if (chartAxis == "X")
        {
            AssignAllSessionXValues(i);
            allParentChildsArray[i].GetComponent<XChartBarAllSessions>().SetAllDataOnTab(SessionsToDisplay[i], CorrectAmount, XValue, barHeight);
        }
        else if (chartAxis == "Y")
        {
            // An empty propertyName yields null, which AssignAllYValues turns into an "Error"
            // label.
            object value = propertyName != "" ? referenceSession.GetType().GetField(propertyName).GetValue(referenceSession) : null;
            AssignAllYValues(i, value);

            allParentChildsArray[i].GetComponent<YChartValues>().SetAllDataOnTab(Manager.Instance.CurrentSession, YValue);
        }

        // Re-enables children that an earlier, smaller redraw had disabled.
        allParentChildsArray[i].gameObject.SetActive(true);

    }

    private void AssignAllSessionXValues(int i)
    {
        DateTime localTime = SessionsToDisplay[i].sessionTime;

        // Label as day.month-hour:minute, e.g. 5 March at 14:07 gives "05.03-14:07".
        barXDescription = localTime.Day.ToString("00") + "." + localTime.Month.ToString("00") + "-" + localTime.Hour.ToString("00") + ":" + localTime.Minute.ToString("00");

        if (propertyName == "")
        {
            // CorrectAmount is left from the previous bar in this case.
            barHeight = 0;
            XValue = "Error";
            return;
        }

        dynamic value = SessionsToDisplay[i].GetType().GetField(propertyName).GetValue(SessionsToDisplay[i]);

        // Timespan can only be cast to string explicitly
        if (value is TimeSpan)
        {
            // Whole minutes, e.g. 90 seconds gives "01:30".
            CorrectAmount = ((int)((TimeSpan)value).TotalMinutes).ToString("00") + ":" + ((TimeSpan)value).Seconds.ToString("00");
            // Milliseconds keep duration bars on the same scale as maxValue.
            value = (float)((TimeSpan)value).TotalMilliseconds;
        }
        else
        {
            value = Convert.ToSingle(value);
            CorrectAmount = value.ToString(propertyFormat);
        }

        // Worked example: a parent height of 300, maxValue 60 and value 45 give 225. With maxValue
        // 0 and value 0, the expression is infinity times zero, which is NaN, so the height is 0.
        if (!float.IsNaN((XPrefabParentObject.GetComponent<RectTransform>().rect.height / maxValue) * (float)value))
        {
            barHeight = (XPrefabParentObject.GetComponent<RectTransform>().rect.height / maxValue) * (float)value;
        }
        else
        {
            barHeight = 0;
        }

        // With maxValue 0 and a positive value the height is infinite; this check catches that and
        // sets it to 0.
        if (barHeight == Mathf.NegativeInfinity || barHeight == Mathf.Infinity)
        {
            barHeight = 0;
        }

        XValue = barXDescription;
    }

    private void AssignAllYValues(int i, dynamic value)
    {
        if (propertyName == "" || value == null)
        {
            YValue = "Error";
            return;
        }

        if (value is TimeSpan)
        {
            // Label i shows maxValue*(n-i)/n, e.g. 300000 ms with 5 labels gives "05:00" at i=0
            // and "01:00" at i=4; zero itself is never labelled.
            value = TimeSpan.FromMilliseconds(maxValue / YArraySize * (YArraySize - i));
            YValue = ((int)((TimeSpan)value).TotalMinutes).ToString("00") + ":" + ((TimeSpan)value).Seconds.ToString("00");
        }
        else
        {
            // Whole numbers only: maxValue 100 with 5 labels gives "100", "80", "60", "40" and
            // "20".
            YValue = (maxValue / YArraySize * (YArraySize - i)).ToString("0");
        }

        YValue = YValue + " " + ValueSuffix;
    }

    private void OnDisable()
    {
        // Runs even when OnEnable returned early; removing a handler that was never added has no
        // effect.
        SaveLoadManager.Instance.OnPlayerSave -= UpdateValues;
        SaveLoadManager.Instance.OnDataLoad -= CreateChartsAfterLoad;
        ConnectData.OnDropDownMenuAttributeChange -= UpdateValues;
        // A redraw cut short by the disable has stopped, so the next enable draws again.
        updateValuesRunning = false;
    }
}
