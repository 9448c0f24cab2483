/*
 * Runs the connection lifecycle through Manager.Instance.ConnectionState. It checks the settings,
 * fetches websocket credentials over HTTP on a worker task, and abandons the attempt if the state
 * changed while waiting. It then gives the credentials to WsManager, copies the session id into
 * the client message, and opens the socket. Disconnect and the status request use the same
 * HttpManager and WsManager instances this object creates.
 */
using System.Threading.Tasks;
using UnityEngine;

[System.Serializable]
public class NetworkManager
{        
    private HttpManager HttpManager;
    private WsManager WsManager;
    private WebSocketCredentials wsCredentials;
    public NetworkManager()
    {
        HttpManager = new HttpManager();
        WsManager = new WsManager();        
        wsCredentials = new WebSocketCredentials();
    }
    private bool ValidateIpAndPort()
    {
        // Only the length and sign are checked, not the format: any Url of seven or more
        // characters with a port above zero passes, and a six-character Url fails.
        if(Manager.Instance.NetworkSettings.Url.Length >= 7 && Manager.Instance.NetworkSettings.HttpPort > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Connects to the websocket through request on the http port
    /// </summary>
    public async void ConnectToPerpedes()
    {
        if (Manager.Instance.ConnectionState == ConnectionState.Disconnected)
        {
            Debug.Log("Validating Ip and Port: ");
            if (ValidateIpAndPort())
            {
                Debug.Log("Ip and Port valid");
                // Setting Connecting before the await is what lets the check after the await
                // detect a Disconnect that happened in between.
                Manager.Instance.ConnectionState = ConnectionState.Connecting;
                Debug.Log("Sending Http request to get Websocket credentials: ");
                wsCredentials =  await HttpManager.GetWSCredentialsFromPerpedes();
                // A disconnect while the credentials were awaited ends this attempt.
                if (Manager.Instance.ConnectionState != ConnectionState.Connecting)
                {
                    Debug.LogWarning("Disconnected while connecting, connection aborted");
                    return;
                }
                if (wsCredentials != null)
                {
                    if (WsManager.SetWebsocketCredentials(wsCredentials))
                    {
                        // The session id is written before the socket opens, so the first reply
                        // already carries it.
                        Manager.Instance.clientMessage.SetSessionId(WsManager.SessionID);
                        // Connect returns whether the socket is open once ws.Connect returns.
                        if (await Task.FromResult(WsManager.Connect()))
                        {                    
                            // Task.FromResult wraps a value that is already computed, so the await
                            // completes at once and the blocking connect ran on the current
                            // thread.
                            Manager.Instance.ConnectionState = ConnectionState.Connected;
                        }
                        else
                        {
                            Manager.Instance.ConnectionState = ConnectionState.Disconnected;
                        }                        
                    }
                    else
                    {
                        Debug.LogError("could not set Websocket Port and Session ID, invalid values.");
                        Manager.Instance.ConnectionState = ConnectionState.Disconnected;
                    }                    
                }
                else
                {
                    Debug.LogError("Websocket Credentials are null, abort connection procedure");
                    Manager.Instance.ConnectionState = ConnectionState.Disconnected;
                }               
            }
            else
            {
                Manager.Instance.ConnectionState = ConnectionState.Disconnected;
                Debug.LogWarning("Please set Ip and Http Port");
            }
        }
        else
        {
            // Connecting is refused as well, so a second call during an attempt does not start
            // another one.
            Debug.LogWarning("Can not connect, Connection State: " + Manager.Instance.ConnectionState);
        }
    }
    public void Disconnect()
    {
        Debug.Log("Disconnecting");
        if (Manager.Instance.ConnectionState == ConnectionState.Connected)
        {
            Manager.Instance.ConnectionState = ConnectionState.Disconnecting;
            // WsManager.Disconnect closes the socket on a background task. The state is set to
            // Disconnected here without waiting for that close, and the socket's OnClose handler
            // sets it again later.
            WsManager.Disconnect();
            Manager.Instance.ConnectionState = ConnectionState.Disconnected;
        }
        else
        {
            // Whatever the prior state, this path forces Disconnected; the warning logs the state
            // it found.
            Debug.LogWarning("Can not Disconnect. R-GAIT is not connected. State: " + Manager.Instance.ConnectionState);
            Manager.Instance.ConnectionState = ConnectionState.Disconnected;
        }        
    }
    public string RequestSOMStatus()
    {
        // Blocking call: the caller waits up to HttpTimeout and receives null on failure.
        return HttpManager.Get("WebSystem?Req=SOMStatus", Manager.Instance.NetworkSettings.HttpTimeout);
    }
}
