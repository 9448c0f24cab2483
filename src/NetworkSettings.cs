/*
 * Stores the HTTP connection settings with defaults, copies them field by field from another
 * instance, and offers a rough validity check.
 */
using System;

[Serializable]
public class NetworkSettings
{
    public String Url = "192.168.100.7";
    public int HttpPort = 8081;
    public String Parameter = "Client?Session=User&Speed=20";
    public int HttpTimeout = 5000;
    public bool AutoConnect = true;

    public NetworkSettings()
    {
    }

    public void ChangeSettingsTo(NetworkSettings NWSettingsSample)
    {
        this.Url = NWSettingsSample.Url;
        this.HttpPort = NWSettingsSample.HttpPort;
        this.Parameter = NWSettingsSample.Parameter;
        this.HttpTimeout = NWSettingsSample.HttpTimeout;
        this.AutoConnect = NWSettingsSample.AutoConnect;
    }

    public bool ValidIpAndPort()
    {
        // Checks only that Url is longer than 7 characters and that the port is at least 8000; it
        // does not parse the address. The defaults pass this check.
        if(Url.Length > 7 && HttpPort >= 8000)
        {
            return true;
        }
        return false;
    }
}
