/*
 * Drives the global settings panel: live lift and footplate weights, tare flags, connect and
 * disconnect, and debug fields showing controller data and software versions. Controller updates
 * arrive through ServerMessageHandler. Each update refreshes the weights, and the full data panel
 * is refreshed at most once per updateTime milliseconds. A coroutine fetches the SOM status,
 * parses its first line as JSON and fills the version labels. The weight-display toggle group
 * follows the application settings at Start and on every SaveLoadManager load.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;

public class GlobalSettingsUI : MonoBehaviour
{
    [Header("Global Settings UI Elements")]
    [SerializeField] private Text weightOnLift;
    [SerializeField] private CustomButton tareLiftBtn;
    [SerializeField] private Text weightOnFootplates;
    [SerializeField] private CustomButton tareFpBtnInGlobalSettings;
    [SerializeField] private CustomToggleGroup liftWeightDisplaySettingsToggleGroup;

    [Header("Network Settings UI Elements")]
    [SerializeField] private Button connectBtn;

    [Header("Data From R-GAIT UI Elements")]
    public Text ClientMessage;
    public Text AppVersionText, SomStatusFullOutputText;
    public Text Som9651RealTimeApplicationVersion, FpgaBitFileVersion, LeftPP_DMSAmp_CANVersion, RightPP_DMSAmp_CANVersion, LeftPP_CandDrvVersion, RightPP_CandDrvVersion, Lift_PP_DMSAmp_CANVersion, Revision;
    public Text[] FootplateLoadTexts;
    public Text TimeText, SystemText, MovementStatusText, UserSetpointsText, CurrentSetpointsText, CadenceText, TrackingText, SensorsText, FootplateDataText, SyncText, JsonTextField;


    /// <summary>
    /// Milliseconds between full refreshes of the data panel; set to 100 in Start.
    /// </summary>
    private float updateTime;
    /// <summary>
    /// Counts down in milliseconds in Update; a controller update refreshes the panel only once it
    /// has reached zero or gone below.
    /// </summary>
    private float timeRemaining;

    /// <summary>
    /// Keeps controller updates from starting a second status fetch while one is running; the
    /// button path does not check this flag.
    /// </summary>
    private bool tryingToGetSOMStatus;

    private void OnEnable()
    {
        SaveLoadManager.Instance.OnAppSettingsLoad += OnApplicationSettingsLoadedBySaveManager;
    }

    // Start is called before the first frame update
    void Start()
    {
        OnApplicationSettingsLoadedBySaveManager();

        SomStatusFullOutputText.text = "";
        AppVersionText.text = "App Version: " + Application.version;
        timeRemaining = 0;
        updateTime = 100;

        // These two subscriptions are removed only in OnApplicationQuit, so they stay active while
        // the panel is disabled.
        ServerMessageHandler.Instance.OnGameControllerUpdateMainThread += ControllerUpdatedHandler;
        Manager.Instance.OnConnectionStateChanged.AddListener(ConnectionStateChangedHandler);

        connectBtn.GetComponentInChildren<Text>().text = Manager.Instance.stringDB.GetLocalizedString("UIStringTable", "CONNECT");
    }

    // Update is called once per frame
    void Update()
    {
        // Sent every frame, so each tare flag is true only while its button is held down.
        Manager.Instance.clientMessage.SetZeroToLoadCell(tareLiftBtn.isPressed);
        Manager.Instance.clientMessage.SetZeroToFootPlates(tareFpBtnInGlobalSettings.isPressed);

        // Time.deltaTime is in seconds, so the factor 1000 counts down in milliseconds; at 60
        // frames per second about 16.7 ms pass per frame, so a refresh is let through roughly
        // every sixth frame.
        timeRemaining -= Time.deltaTime * 1000;


    }

    private void OnDisable()
    {
        SaveLoadManager.Instance.OnAppSettingsLoad -= OnApplicationSettingsLoadedBySaveManager;
    }

    private void OnApplicationSettingsLoadedBySaveManager()
    {
        // The toggle index is the enum's integer value, so the toggle order must match the
        // WeightSupportDisplay order; setting Value also raises the group's OnValueChanged.
        liftWeightDisplaySettingsToggleGroup.Value = (int)Manager.Instance.ApplicationSettings.WeightSupportDisplay;
    }

    #region UI Actions
    public void ConnectBtnHandler()
    {
        // Only the two settled states act; a click in any other connection state does nothing.
        if (Manager.Instance.ConnectionState == ConnectionState.Disconnected)
        {
            Manager.Instance.Connect();
        }
        else if (Manager.Instance.ConnectionState == ConnectionState.Connected)
        {
            Manager.Instance.Disconnect();
        }
    }

    public void LiftWeightDisplaySettingsToggleGroupHandler()
    {
        // Inverse of the settings-load handler: stores the selected toggle index back as a
        // WeightSupportDisplay value.
        Manager.Instance.ApplicationSettings.WeightSupportDisplay = (WeightSupportDisplay)liftWeightDisplaySettingsToggleGroup.Value;
    }

    private void ControllerUpdatedHandler(RGaitController rgCntrl)
    {

        // Start clears this text, so the first controller update starts a fetch, and later updates
        // keep retrying until a reply is written.
        if (SomStatusFullOutputText.text.Length <= 0 && !tryingToGetSOMStatus)
        {
            StartCoroutine(GetAndSetSOMStatus());
        }

        if (Manager.Instance.ConnectionState == ConnectionState.Connected  && base.enabled)
        {
            // The custom format rounds to a whole number and appends " Kg", e.g. 72.6 gives "73
            // Kg" and 0 gives "0 Kg"; the suffix always makes the result longer than the minimum
            // width of 3.
            weightOnLift.text = string.Format("{0,3:##0 Kg}", rgCntrl.Sensors.WeightSupport);
            weightOnFootplates.text = string.Format("{0,3:##0 Kg}", rgCntrl.FootplateData.TotalFootplateLoad);


            if (timeRemaining <= 0)
            {
                UpdateFootplateAndDataPanel(rgCntrl);
                timeRemaining = updateTime;
            }
        }
    }


    private void ConnectionStateChangedHandler(ConnectionState e)
    {
        // The label follows the connection state: the disconnect text while connected, the connect
        // text while disconnected, and the working text for any other state.
        Text btnText = connectBtn.GetComponentInChildren<Text>();
        if (e == ConnectionState.Connected)
        {
            btnText.text = Manager.Instance.stringDB.GetLocalizedString("UIStringTable", "DISCONNECT");
        }
        else if (e == ConnectionState.Disconnected)
        {
            btnText.text = Manager.Instance.stringDB.GetLocalizedString("UIStringTable", "CONNECT");
        }
        else
        {
            btnText.text = Manager.Instance.stringDB.GetLocalizedString("UIStringTable", "WORKING");
        }
    }

    private void UpdateFootplateAndDataPanel(RGaitController rgCntrl)
    {
        ClientMessage.text =  Manager.Instance.ClientMessageString;

        TimeText.text = rgCntrl.TimePP.ToString();
        SystemText.text = rgCntrl.SystemPP.ToString();

        MovementStatusText.text = rgCntrl.MoveStatus.ToString();
        UserSetpointsText.text = rgCntrl.UserSetPoints.ToString();
        CurrentSetpointsText.text = rgCntrl.CurrentSetPoints.ToString();
        CadenceText.text = rgCntrl.Cadence.ToString();
        TrackingText.text = rgCntrl.TrackingData.ToString();
        SensorsText.text = rgCntrl.Sensors.ToString();
        FootplateDataText.text = rgCntrl.FootplateData.ToString();
        SyncText.text = rgCntrl.Sync.ToString();

        JsonTextField.text = rgCntrl.JSON;

        // Fixed slot layout: 0 is the total load, 1 the left total and 2 the right total. Slots 3
        // to 8 read LeftFootplateLoads[i - 2], so slot 3 reads element 1. Slots 9 to 14 read
        // RightFootplateLoads[i - 8]. Slots past 14 keep their text.
        for (int i = 0; i < FootplateLoadTexts.Length; i++)
        {
            if (i == 0)
            {
                FootplateLoadTexts[i].text =
                    rgCntrl.FootplateData.TotalFootplateLoad.ToString();
            }
            else if (i == 1)
            {
                FootplateLoadTexts[i].text =
                rgCntrl.FootplateData.TotalLeftFootLoad.ToString();
            }
            else if (i == 2)
            {
                FootplateLoadTexts[i].text =
                rgCntrl.FootplateData.TotalRightFootLoad.ToString();
            }
            else if (i >= 3 && i <= 8)
            {
                FootplateLoadTexts[i].text =
                rgCntrl.Sensors.LeftFootplateLoads[i - 2].ToString();
            }
            else if (i >= 9 && i <= 14)
            {
                FootplateLoadTexts[i].text =
                 rgCntrl.Sensors.RightFootplateLoads[i - 8].ToString();
            }
        }
    }

    /// <summary>
    /// This method sends HTTP request the R-Gait Backand for SOM status
    /// </summary>
    /// <returns>Nothing</returns>
    private IEnumerator GetAndSetSOMStatus()
    {
        // Set first so controller updates cannot start a second fetch while this one waits.
        tryingToGetSOMStatus = true;
        string somStatusFullOutput;
        // With the loopback address no request is sent; a fixed two-line reply in the same format
        // is used instead.
        if (Manager.Instance.NetworkSettings.Url == "127.0.0.1")
        {
            somStatusFullOutput = $"{{\"Ti\":\"01/01/70 00:02:25.177\",\"Sys\":[23.98,0,0],\"Mov\":0,\"Temp\":[39.3,31.7,32.3],\"SOM\":[52,51,241368,370672],\"SW\":[\"0.4.2beta4\",\"19.0\",\"1.3.0\"],\"0x3F0\":\"0.0.1\",\"0x404\":\"0.0.1\",\"0x412\":\"1.0.0\",\"0x426\":\"1.0.0\",\"0x43A\":\"1.0.1\",\"Rev\":\"R-GAIT 1.1\"}}\r\n{{\"Ti\":\"01/01/70 00:02:25.177\",\"Sys\":[23.98,0,0],\"Mov\":0,\"Sp\":[450,450, 30,30.0,0.0,0.0,20.0,20.0],\"Sp2\":[450,450, 30,30.0,0.0,0.0,20.0,20.0],\"Cd\":[  0, 30],\"Tr\":[\"00:00\",  0.0,   0],\"Sens\":[350.0, 350.0, 0.0, 0.0, 450.0, 450.0, 0.0, 0.0, 0.0, 0.0, 1.3, 1.0, 0.1, -0.1, -0.1, 0.2, 0.1, -0.5, 0.2, 0.0, -0.2, -0.8, -0.0, 0.4],\"LFP\":[-0.13,0.26,0.08,1.04,-0.05,-0.10,-0.12,0.31,0],\"RFP\":[0.08,-0.13,-0.80,-0.24,0.17,0.01,0.46,-0.05,0],\"FP\":[0.0,147.8,1.0,0.0,100.0,1.3,1000,0.0,-100.0,-0.2,1000],\"AIT\":[0,9000],\"GA\":[-1.00, 0.00, 0.00, 1.00, 0.00, 0.00, 1.00],\"Sync\":[360.0,1500.0,360.0,0]}}";
            yield return null;
        }
        else
        {
            HttpManager httpManager = new HttpManager();
            // The reply string is assigned and then yielded; Unity treats a yielded string like
            // null and resumes the coroutine on the next frame.
            yield return somStatusFullOutput = httpManager.Get("WebSystem?Req=SOMStatus", 2000);
        }

        // A null reply leaves the text empty, which makes the next controller update try again.
        if (somStatusFullOutput != null)
        {
            SomStatusFullOutputText.text =
        "SOM Status: " + somStatusFullOutput;
        }
      
        //Only take first line and get rid of second; a failed request leaves nothing to parse, and
        // the parse error below ends the request so that the next update asks again
        string somStatus = somStatusFullOutput?.Split('\r')[0];

        yield return null;
        try
        {
            // Parsing and writing share one try, so a bad JSON line or a short SW array is logged
            // without ending the coroutine before the flag is cleared.
            SomStatus somStatusObj = JsonConvert.DeserializeObject<SomStatus>(somStatus);

            WriteSoftwareVersionsTextElements(somStatusObj);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
       tryingToGetSOMStatus = false;
    }

    private void WriteSoftwareVersionsTextElements(SomStatus somStatusObj)
    {
        // SW needs at least three entries: 0 and 1 build the real-time application line, and 2
        // builds the FPGA line.
        Som9651RealTimeApplicationVersion.text =
            "SOM9651 RT App Ver.: " + somStatusObj.SW[0] + " (" + somStatusObj.SW[1] + ")";

        FpgaBitFileVersion.text =
            "FPGA Bitfile Ver.: " + somStatusObj.SW[2];

        // Each of the next five labels is written only when its value is present, so a missing
        // value keeps whatever the label showed before.
        if (somStatusObj.SwVerLeftPP_DMSAmp_CAN != null)
        {
            LeftPP_DMSAmp_CANVersion.text =
                "Left PP_DMSAmp_CAN (Footplate Left) Ver.: " + somStatusObj.SwVerLeftPP_DMSAmp_CAN;
        }

        if (somStatusObj.SwVerRightPP_DMSAmp_CAN != null)
        {
            RightPP_DMSAmp_CANVersion.text =
               "Right PP_DMSAmp_CAN (Footplate Right) Ver.: " + somStatusObj.SwVerRightPP_DMSAmp_CAN;
        }

        if (somStatusObj.SwVerLeftPP_CanDrv != null)
        {
            LeftPP_CandDrvVersion.text =
                "Left PP_CanDrv (Step Length Left) Ver.: " + somStatusObj.SwVerLeftPP_CanDrv;
        }

        if (somStatusObj.SwVerRightPP_CanDrv != null)
        {
            RightPP_CandDrvVersion.text =
               "Right PP_CanDrv (Step Length Right) Ver.: " + somStatusObj.SwVerRightPP_CanDrv;
        }

        if (somStatusObj.SwVerLiftPP_DMSAmp_CAN != null)
        {
            Lift_PP_DMSAmp_CANVersion.text =
                "Lift PP_DMSAMP_CAN (Lift System) Ver.: " + somStatusObj.SwVerLiftPP_DMSAmp_CAN;
        }

        Revision.text =
           "Revision: " + somStatusObj.Rev;
    }

    public void GetAndSetSOMStatusBtn()
    {
        StartCoroutine(GetAndSetSOMStatus());
    }

    private void OnApplicationQuit()
    {
        // Removes the subscriptions made in Start, plus the OnEnable one again; removing a handler
        // that is not subscribed does nothing.
        ServerMessageHandler.Instance.OnGameControllerUpdateMainThread -= ControllerUpdatedHandler;
        Manager.Instance.OnConnectionStateChanged.RemoveListener(ConnectionStateChangedHandler);
        SaveLoadManager.Instance.OnAppSettingsLoad -= OnApplicationSettingsLoadedBySaveManager;
    }
    #endregion
}
