/*
 * A plain data class for a status message deserialized with Newtonsoft.Json. Properties without
 * attributes bind to JSON keys by name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class SomStatus
{
    public string Ti { get; set; }
    public List<double> Sys { get; set; }
    public int Mov { get; set; }
    public List<double> Temp { get; set; }
    public List<int> SOM { get; set; }
    public List<string> SW { get; set; }
    /// <summary>
    /// These attributes bind JSON keys that are not valid C# identifiers to the named string
    /// properties below.
    /// </summary>
    [JsonProperty("0x3F0")]
    public string SwVerLeftPP_DMSAmp_CAN { get; set; }
    [JsonProperty("0x404")]
    public string SwVerRightPP_DMSAmp_CAN { get; set; }
    [JsonProperty("0x412")]
    public string SwVerLeftPP_CanDrv { get; set; }
    [JsonProperty("0x426")]
    public string SwVerRightPP_CanDrv { get; set; }
    [JsonProperty("0x43A")]
    public string SwVerLiftPP_DMSAmp_CAN { get; set; }

    public string Rev { get; set; }
}
