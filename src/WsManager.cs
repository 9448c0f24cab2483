using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using UnityEngine;
using WebSocketSharp;

public class WsManager
{
    private WebSocket ws;
    /// <summary>
    /// Holds only the most recently parsed frame, overwritten by each status message.
    /// </summary>
    private JsonDataPerPedes jsonDataPerPedes { get; set; }
    /// <summary>
    /// Set true only by OnOpen; replies are sent only while it is true.
    /// </summary>
    public bool WebsocketConnected { get; private set; }
    public bool WebSocketCredentialsValid { get; private set; }
    public int WebSocketPort { get; private set; }
    public int SessionID { get; private set; }
    public bool SetWebsocketCredentials( WebSocketCredentials wSCredentials)
    {
        // Both values must be non-zero. Otherwise this returns false and keeps whatever port and
        // id were stored before.
        if (wSCredentials.Port[0] != 0 && wSCredentials.Session[0] != 0)
        {
            WebSocketPort = wSCredentials.Port[0];
            SessionID = wSCredentials.Session[0];
            return true;
        }
        else
        {
            return false;
        }
    }    
    public bool Connect()
    {
        NetworkSettings settings = Manager.Instance.NetworkSettings;
        try
        {
            ws = new WebSocket($"ws://{settings.Url}:" + WebSocketPort.ToString());
            ws.WaitTime = new TimeSpan(0,0,1);
            // The handlers are attached before ws.Connect, so the open event during the handshake
            // is not missed.
            ws.OnOpen += (sender, e) =>
            {
                WebsocketConnected = true;
                Debug.Log("Websocket opened");
            };
            ws.OnClose += (sender, e) =>
            {
                
                Debug.LogWarning($"Websocket closed, reason: {e.Reason}, code: {e.Code}, Last Json: {Manager.Instance.rgController.JSON}");
                WebsocketConnected = false;
                // Clearing the port and session here means a reconnect has to go through the HTTP
                // credential request again.
                ResetWebsocketCredentials();
                Manager.Instance.ConnectionState = ConnectionState.Disconnected;                
            };
            ws.OnError += (sender,e) =>
            {
                Debug.LogError($"Error: {e.Message}, Source: {e.Exception?.Source} StackTrace: {e.Exception?.StackTrace}");
                WebsocketConnected = false;
                // Unlike OnClose, the error handler leaves Manager.Instance.ConnectionState
                // unchanged.
                ResetWebsocketCredentials();
            };
            ws.OnMessage += (sender,e) =>
            {
                OnMessageReceive(e.Data);
            };
            Debug.Log("Try to connect to websocket: ");
            ws.Connect();
            // ws.Connect returns after the handshake attempt, so ReadyState at this point tells
            // whether the socket opened.
            return ws.ReadyState == WebSocketState.Open;
        }
        catch (WebSocketException ex)
        {
            WebsocketConnected = false;
            ResetWebsocketCredentials();
            Debug.LogException(ex);
            return false;
        }
        catch (Exception ex)
        {
            WebsocketConnected = false;
            ResetWebsocketCredentials();
            Debug.LogException(ex);
            return false;
        }        
    }
    private void OnMessageReceive(string jsonstring)
    {
        // A key-code message from the device goes to the key-code queue; status frames go on below.
        if (jsonstring.Contains("\"KeyCodeID\""))
        {
            ServerMessageHandler.Instance.QueueKeyCodeMessage(jsonstring);
            return;
        }
        try
        {
            // The timestamp is taken before parsing, so the logged gap to the outgoing time
            // includes deserialization and the controller update.
            DateTime incomingServerMessageTime = DateTime.Now;
            // If parsing fails, the outer catch skips both UpdateController and the reply for this
            // frame.
            jsonDataPerPedes = JsonConvert.DeserializeObject<JsonDataPerPedes>(jsonstring);
            Manager.Instance.rgController.UpdateController(jsonDataPerPedes, jsonstring);
            try
            {
                if (WebsocketConnected)
                {
                    
                    // The whole client message is serialized for each frame and carries whatever
                    // the setters last stored.
                    string message = JsonConvert.SerializeObject(Manager.Instance.clientMessage);

                    DateTime outgoingClientMessageTime = DateTime.Now;
                    // Logging is handed to UnityMainThreadDispatcher to run on Unity's main
                    // thread. If no dispatcher exists, the log entry is skipped but the reply is
                    // still sent.
                    if (UnityMainThreadDispatcher.Exists())
                    {
                        UnityMainThreadDispatcher.Instance().Enqueue(() =>
                        {
                            SaveLoadManager.Instance.LogMessages(incomingServerMessageTime, outgoingClientMessageTime);
                        });
                    }
                    // One reply per status frame, so the send rate follows the rate of incoming
                    // frames.
                    ws.Send(message);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                Debug.LogWarning(String.Format("Could not serialize this client message object: {0}", Manager.Instance.clientMessage));
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Debug.LogWarning("Could not Deserialize this json string: " + jsonstring);
        }
    }
    public bool Disconnect()
    {
        if (ws != null)
        {
            if (ws.ReadyState == WebSocketState.Open)
            {
                Debug.Log("Trying to close Websocket.");
                // Close runs on a worker task, so this returns true before the socket has closed;
                // OnClose then sets the state to Disconnected.
                Task.Run(() =>
                {
                    ws.Close();
                });
                return true;
            }
            else if (ws.ReadyState == WebSocketState.Closing)
            {
                Debug.Log("Can not disconnect. Websocket is already closing");
                return false;
            }
            else if (ws.ReadyState == WebSocketState.Connecting)
            {
                Debug.LogWarning("Can not disconnect. Websocket is currently trying to connect");
                return false;
            }
            else if (ws.ReadyState == WebSocketState.Closed)
            {
                Debug.LogWarning("Can not disconnect. Websocket is already closed");
                //manual disconnect
                WebsocketConnected = false;
                ResetWebsocketCredentials();
                Manager.Instance.ConnectionState = ConnectionState.Disconnected;
                // Only this branch drops the socket reference; an open socket keeps it until a
                // later call finds it Closed.
                ws = null;
                return true;
            }
            else
            {
                Debug.LogWarning("Can not disconnect. Couldn't read Websocket ReadyState");
                return false;
            }
        }
        else
        {
            Debug.LogWarning("Can not disconnect. Websocket is Null");
            //in case Ws is null reset all states without further checks 
            WebsocketConnected = false;
            ResetWebsocketCredentials();
            Manager.Instance.ConnectionState = ConnectionState.Disconnected;
            return true;
        }        
    }
    /// <summary>
    /// Resets WebsocketCredentials to 0
    /// </summary>
    public void ResetWebsocketCredentials()
    {
        // Zero is the value SetWebsocketCredentials rejects, so after a reset the credentials
        // count as unset.
        SessionID = WebSocketPort = 0;
    }
}
