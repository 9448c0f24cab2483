/*
 * Runs the connection sequence as Unity coroutines. A GET to the web service URL built from
 * Manager.Instance.NetworkSettings stores its answer in ServerMessage. That answer is parsed as
 * WebSocketCredentials and handed to WsManager. The session id is then copied into the client
 * message before the websocket is opened. DeviceConnectionState records each stage, and Connect
 * only starts work from Disconnected.
 */
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ConnectionManager : MonoBehaviour
{
    private HttpManager HttpManager;
    private WsManager WsManager;
    private WebSocketCredentials wsCredentials; 
    public ConnectionState DeviceConnectionState;
    /// <summary>
    /// Backing fields for the properties below, whose setters log every assignment.
    /// </summary>
    private string _clientMessage;
    private string _serverMessage;
    public string ClientMessage
    {
        get { return _clientMessage; }
        set
        {
            Debug.Log("Client Message: " + value);
            _clientMessage = value;
        }
    }
    public string ServerMessage
    {
        get { return _serverMessage; }
        set
        {
            Debug.Log("Server Message: " + value);
            _serverMessage = value;
        }
    }
    private void Awake()
    {
        HttpManager = new HttpManager();
        WsManager = new WsManager();
        DeviceConnectionState = ConnectionState.Disconnected;
        wsCredentials = new WebSocketCredentials();
    }
    /// <summary>
    /// Only a successful request writes ServerMessage; errors are logged and leave it unchanged.
    /// pages[page] is the last path segment, so a URL ending
    /// "/PPWebService/WebSystem?Req=SOMStatus" is logged as "WebSystem?Req=SOMStatus".
    /// </summary>
    private IEnumerator GetRequest(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            string[] pages = uri.Split('/');
            int page = pages.Length - 1;

            switch (webRequest.result)
            {
                case UnityWebRequest.Result.ConnectionError:
                case UnityWebRequest.Result.DataProcessingError:
                    Debug.LogError(pages[page] + ": Error: " + webRequest.error);
                    break;
                case UnityWebRequest.Result.ProtocolError:
                    Debug.LogError(pages[page] + ": HTTP Error: " + webRequest.error);
                    break;
                case UnityWebRequest.Result.Success:
                    ServerMessage = webRequest.downloadHandler.text;
                    Debug.Log(pages[page] + ":\nReceived: " + webRequest.downloadHandler.text);
                    break;
            }
        }
    }
    /// <summary>
    /// Reads the credentials from the answer to the request that Connect has waited for; a failed
    /// request leaves ServerMessage null, so deserialization fails and null is returned.
    /// </summary>
    private WebSocketCredentials GetWebSocketCredentials()
    {
        try
        {
            WebSocketCredentials wsc = JsonConvert.DeserializeObject<WebSocketCredentials>(ServerMessage);
            return wsc;
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex, this.gameObject);
        }
        return null;
    }
    private string GenerateClientMessage(string parameter)
    {
        NetworkSettings settings = Manager.Instance.NetworkSettings;
        ClientMessage = $"http://{settings.Url}:{settings.HttpPort}/PPWebService/{parameter}";
        return ClientMessage;
    }
    public void Connect()
    {
        StartCoroutine(ConnectWhenAnswered());
    }
    private IEnumerator ConnectWhenAnswered()
    {
        // Calls made while Connecting, Connected or Disconnecting do nothing and log nothing.
        if(DeviceConnectionState == ConnectionState.Disconnected)
        {
            DeviceConnectionState = ConnectionState.Connecting;
            // The backing field is cleared directly so that an earlier answer cannot be parsed as
            // this request's credentials.
            _serverMessage = null;
            // Yielding the nested coroutine suspends this one until GetRequest has finished, so
            // ServerMessage is final when it is parsed.
            yield return GetRequest(GenerateClientMessage(Manager.Instance.NetworkSettings.Parameter));
            wsCredentials = GetWebSocketCredentials();
            if (wsCredentials != null)
            {
                if (WsManager.SetWebsocketCredentials(wsCredentials))
                {
                    // The id goes into the client message before the socket opens, so every reply
                    // carries it. SetWebsocketCredentials has already rejected a zero id.
                    Manager.Instance.clientMessage.SetSessionId(WsManager.SessionID);
                    if (WsManager.Connect())
                    {
                        DeviceConnectionState = ConnectionState.Connected;
                    }
                    else
                    {
                        DeviceConnectionState = ConnectionState.Disconnected;
                    }
                }
                else
                {
                    Debug.LogError("could not set Websocket Port and Session ID, invalid values.", this.gameObject);
                    DeviceConnectionState = ConnectionState.Disconnected;
                }
            }
            else
            {
                Debug.LogError("Websocket Credentials are null, abort connection procedure", this.gameObject);
                DeviceConnectionState = ConnectionState.Disconnected;
            }
        }
    }
    /// <summary>
    /// Whatever state it starts in, this ends in Disconnected; WsManager.Disconnect is called only
    /// when the state was Connected.
    /// </summary>
    public void Disconnect()
    {
        if (DeviceConnectionState == ConnectionState.Connected)
        {
            DeviceConnectionState = ConnectionState.Disconnecting;
            WsManager.Disconnect();
        }
        DeviceConnectionState = ConnectionState.Disconnected;
    }
    /// <summary>
    /// The status arrives in ServerMessage once the request has answered.
    /// </summary>
    public void RequestSOMStatus()
    {
        StartCoroutine(GetRequest(GenerateClientMessage("WebSystem?Req=SOMStatus")));
    }
}

/// <summary>
/// The numeric values are not in lifecycle order: Connected is 2 and Connecting is 3.
/// </summary>
public enum ConnectionState
{
    Disconnected = 0,
    Disconnecting = 1,
    Connected = 2,
    Connecting = 3,
}
