/*
 * Holds the command state that is sent to the device as JSON, keeping each value in a small array
 * so that Newtonsoft.Json writes every field as a JSON array, even a single value. Setters check
 * an inclusive range and throw ArgumentOutOfRangeException before they change anything. They then
 * write one array slot, and many of them copy the same value into Manager.Instance.TempPlayer.
 * Getters read the slots back. WsManager serializes Manager.Instance.clientMessage in full and
 * sends it in reply to each status frame, so whatever the setters last stored is what goes out.
 */
using Newtonsoft.Json;


[System.Serializable]
public class ClientMessage 
{
    /// <summary>
    /// The fields are private, so the JsonProperty attribute is what makes Json.NET include them;
    /// without it the default contract would skip every non-public field.
    /// </summary>
    [JsonProperty]    
    int[] Session;
    [JsonProperty]
    float[] UI;
    [JsonProperty]
    int[] DPad;
    [JsonProperty]
    int[] Drv1;
    [JsonProperty]
    int[] Drv3;
    [JsonProperty]
    int[] Drv4;
    [JsonProperty]
    int[] Drv5;
    [JsonProperty]
    int[] Drv7;
    [JsonProperty]
    int[] Dld;
    [JsonProperty]
    int[] Pat;
    [JsonProperty]
    int[] Tar;
    [JsonProperty]
    int[] Tr;
    [JsonProperty]
    int[] Hfb;
    [JsonProperty]
    int[] Spsm;
    [JsonProperty]
    public Lnk0 Lnk;
    
    /// <summary>
    /// These are the values sent before any setter runs. Drv1 is on/speed/stop mode/mode, starting
    /// at speed 20. Drv3 starts at amplitude 25 and Drv7 at amplitude 12. Drv4 and Drv5 start at
    /// step length 400, and Spsm starts at force level 150. Every other slot starts at zero.
    /// </summary>
    public ClientMessage()
    {
        Session = new int[1];
        UI = new float[2];
        DPad = new int[1];
        Drv1 = new int[] { 0, 20, 0, 0};
        Drv3 = new int[] { 0, 25, 0 };
        Drv4 = new int[] { 400 };
        Drv5 = new int[] { 400 };
        Drv7 = new int[] { 0, 12, 0 };
        Dld = new int[2];
        Pat = new int[1];
        Tar = new int[3];
        Tr = new int[1];
        Hfb = new int[2];
        Spsm = new int[] { 0, 150 };
        Lnk = new Lnk0();
    }
    /// <summary>
    /// set Session id, must be a number between 0-10000 
    /// </summary>
    public void SetSessionId(int value)
    {
        // Both bounds are inclusive: 0 and 10000 are stored, while -1 or 10001 throw and leave the
        // previous id in place.
        if (value < 0 || value > 10000)
        {
            throw new System.ArgumentOutOfRangeException("Value must be between 0-10000");
        }
        Session[0] = value;
    }
    /// <summary>
    /// set position of cursor on websocket gui, must be in range of 0-1, x-axis first coordinate, y-axis second coordinate
    /// </summary>
    public void SetUICoor(float[] coor)
    {
        // Coordinate arrays of any length other than two are rejected.
        if(coor.Length != 2)
        {
            throw new System.ArgumentOutOfRangeException("coor must be an array of length 2");
        }
        if(coor[0] < 0 || coor[0] > 1 || coor[1] < 0 || coor[1] > 1)
        {
            throw new System.ArgumentOutOfRangeException("The Coordinates must be between 0-1");
        }
        // The caller's array is kept by reference, not copied, so later writes to that array
        // change what is serialized and what GetUICoor returns. A null argument fails at the
        // Length check with NullReferenceException.
        UI = coor;
    }
    /// <summary>
    /// 0 = Relax, 1 = Gait, 2 = Therapy, 3 = Set Up, 4 = Confirm Save, 5 = Cancel Save_Set
    /// </summary>
    public void SetDPad(int value)
    {
        if (value < 0 || value > 8)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 0-8");
        }
        // The stored code goes out with every message until it is set again; nothing here clears
        // it back to zero.
        DPad[0] = value;
    }
    public void SetDrv1On(bool value)
    {
        Drv1[0] = value ? 1 : 0;
    }
    public void SetDrv1Speed(int value)
    {
        if (value < 3 || value > 80)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 3-80");
        }
        Drv1[1] = value;
        // The range check comes first, so an out-of-range speed such as 2 or 81 changes neither
        // the message nor TempPlayer.
        Manager.Instance.TempPlayer.drv1Speed = value;
    }
    /// <summary>
    /// set stop mode of gait, must be between 0-5
    /// </summary>
    public void SetDrv1StopMode(int value)
    {
        if (value < 0 || value > 5)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 0-5");
        }
        Drv1[2] = value;
        // The validated int is cast straight to StopMode, so TempPlayer receives whichever enum
        // member has that numeric value.
        Manager.Instance.TempPlayer.StopMode = (StopMode)value;
    }
    public void SetDrv1Mode(int value)
    {
        if (value < 0 || value > 1)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 0-1");
        }
        // Slot 3 of Drv1 is the one GetDrv1MoveMode reads.
        Drv1[3] = value;
    }
    public void SetDrv3On(bool value)
    {
        Drv3[0] = value ? 1 : 0; 
        // Switch setters have no range check, because a bool always maps to 1 or 0.
        Manager.Instance.TempPlayer.Drv3On = value;

    }
    public void SetDrv3Amplitude(int value)
    {
        if (value < 0 || value > 50)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 0-50");
        }
        Drv3[1] = value;
        Manager.Instance.TempPlayer.Drv3Amp = value;
    }
    public void SetDrv3Phase(int value)
    {
        // Phase accepts -90 to 90.
        if (value < -90 || value > 90)
        {
            throw new System.ArgumentOutOfRangeException("value must be between -90-90");
        }
        Drv3[2] = value;
        Manager.Instance.TempPlayer.Drv3Phase = value;
    }
    public void SetStepLengthLeft(int value)
    {
        if (value < 270 || value > 620)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 270-620");
        }
        // Left and right step lengths live in separate one-slot arrays, Drv4 and Drv5, and share
        // the same 270-620 range.
        Drv4[0] = value;
        Manager.Instance.TempPlayer.StepLengthLeft = value;
    }
    public void SetStepLengthRight(int value)
    {
        if (value < 270 || value > 620)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 270-620");
        }
        Drv5[0] = value;
        Manager.Instance.TempPlayer.StepLengthRight = value;
    }
    public void SetDrv7On(bool value)
    {
        Drv7[0] = value ? 1 : 0;
        Manager.Instance.TempPlayer.Drv7On = value;
    }
    public void SetDrv7Amplitude(int value)
    {
        if (value < 0 || value > 25)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 0-25");
        }
        Drv7[1] = value;
        Manager.Instance.TempPlayer.Drv7Amp = value;
    }
    public void SetDrv7Phase(int value)
    {
        if (value < -90 || value > 90)
        {
            throw new System.ArgumentOutOfRangeException("value must be between -90-90");
        }
        Drv7[2] = value;
        Manager.Instance.TempPlayer.Drv7Phase = value;
    }
    
    public void SetDeloadON(bool value)
    {
        // Dld holds the switch in slot 0 and the setpoint in slot 1; only the setpoint has a
        // getter.
        Dld[0] = value ? 1 : 0;
    }
    public void SetDeloadSetpoint(int value)
    {
        if (value < 0 || value > 100)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 0-100");
        }
        Dld[1] = value;
    }
    public void SetPatientWeight(int value)
    {
        if (value < 10 || value > 175)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 10-175");
        }
        Pat[0] = value;
    }
    public void SetZeroToLoadCell(bool value)
    {
        // The three Tar slots are independent flags. Each stays at 1 in every outgoing message
        // until the matching setter is called with false.
        Tar[0] = value ? 1 : 0;
    }
    public void SetZeroToFootPlates(bool value)
    {
        Tar[1] = value ? 1 : 0;
    }
    public void SetPatientWeightFromLoadCell(bool value)
    {
        Tar[2] = value ? 1 : 0;
    }
    public void ResetTrackParameters(bool value)
    {
        // The local therapy tracking is reset at once on true. Tr[0] also goes out as 1 in each
        // message until this is called with false.
        if (value)
        {
            Manager.Instance.TrackingParameters.ResetTherapyTracking();
        }
        // Calling with false clears only the flag and leaves the tracking data as it is.
        Tr[0] = value ? 1 : 0;
    }
    public void SetHapticFeedbackLeft(int value)
    {
        if (value < 0 || value > 4)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 0-4");
        }
        Hfb[0] = value;
        Manager.Instance.TempPlayer.HapticLeft = value;
    }
    public void SetHapticFeedbackRight(int value)
    {
        if (value < 0 || value > 4)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 0-4");
        }
        Hfb[1] = value;
        Manager.Instance.TempPlayer.HapticRight = value;
    }
    public void SetSpasmDetectionOn(bool value)
    {
        // Spsm keeps the switch in slot 0 and the force level (0-800) in slot 1.
        Spsm[0] = value ? 1 : 0;
        Manager.Instance.TempPlayer.SpasmDetection = value;
    }
    public void SetSpasmDetectionForceLevel(int value)
    {
        if (value < 0 || value > 800)
        {
            throw new System.ArgumentOutOfRangeException("value must be between 0-800");
        }
        Spsm[1] = value;
        Manager.Instance.TempPlayer.SpasmDetectionForceLevel = value;
    }
    #region Getters

    /// <summary>
    /// returns the session id
    /// </summary>
    public int GetSessionId()
    {
        // Getters return the stored slot without any check; before SetSessionId has run, this
        // returns 0.
        return Session[0];
    }
    public float[] GetUICoor()
    {
        return UI;
    }
    public int GetDPad()
    {
        return DPad[0];
    }
    public bool GetDrv1On()
    {
        // Only the value 1 reads as true. The setters write only 0 or 1, so the two stay
        // consistent.
        return Drv1[0] == 1 ? true : false;
    }
    public int GetDrv1Speed()
    {
        return Drv1[1];
    }
    public int GetDrv1StopMode()
    {
        return Drv1[2];
    }
    public int GetDrv1MoveMode()
    {
        return Drv1[3];
    }
    public bool GetDrv3On()
    {
        return Drv3[0] == 1 ? true : false;
    }
    public int GetDrv3Amplitude()
    {
        return Drv3[1];
    }
    public int GetDrv3Phase()
    {
        return Drv3[2];
    }
    public bool GetDrv7On()
    {
        return Drv7[0] == 1 ? true : false;
    }
    public int GetDrv7Amplitude()
    {
        return Drv7[1];
    }
    public int GetDrv7Phase()
    {
        return Drv7[2];
    }
    public int GetStepLengthLeft()
    {
        return Drv4[0];
    }
    public int GetStepLengthRight()
    {
        return Drv5[0];
    }
    public int GetDeloadSetPoint()
    {
        return Dld[1];
    }
    public int GetHapticFeedbackLeft()
    {
        return Hfb[0];
    }
    public int GetHapticFeedbackRight()
    {
        return Hfb[1];
    }
    public bool GetSpasmDetectionOn()
    {
        return Spsm[0] == 1 ? true : false;
    }
    public int GetSpasmDetectionForceLevel()
    {
        return Spsm[1];
    }

    #endregion Getters
}
