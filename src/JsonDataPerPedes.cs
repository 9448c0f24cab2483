using System.Collections.Generic;

/// <summary>
/// Status frame received from the device over the web socket. Property names must match the JSON
/// keys.
/// </summary>
public class JsonDataPerPedes
{
    public string Ti { get; set; } //time stamp
    /// <summary>
    /// Entries 1-3 are all the current state and entry 4 the next state.
    /// </summary>
    public List<float> Sys { get; set; } //state of the r-gait as SE_enum , #1 => current state, #2 => current state, #3 => current state, #4 => next state
    public int Mov { get; set; } //Gait Mode //GaitMode_enum
    public List<float> Sp { get; set; } // Drv1SpeedDegS, Speed Gait [deg/s]
    public List<float> Sp2 { get; set; }
    public List<int> Cd { get; set; }
    public List<object> Tr { get; set; }
    public List<float> Sens { get; set; } // #1 => Speed Gait Old, , #2 => State old, #3 => Gait Mode old, #4 => Speed Range Old
    public List<float> LFP { get; set; } 
    public List<float> RFP { get; set; } 
    public List<float> FP { get; set; } // #1 => Right hip, #2 => Right knee, #3 => Left hip, #4 => Left knee
    /// <summary>
    /// Eight entries, ending with a flag and the deload count.
    /// </summary>
    public List<int> AIT { get; set; } // #1 => Enc INC 1, #2 => Enc INC 3, #3 => Enc INC 4, #4 => Enc INC 5, #5 => Enc INC 7, #6 => Enc YAW, #7 => Flag, #8 => Deload count
    public List<float> Sync { get; set; } // #1 => Master message age, #2 => Slave message age, #3 => Perpedes extra command age UI, #4 => Controller extra command age UI
    public Lnk0 Lnk0 {get;set;}
}
