/*
 * Sends blocking HTTP GET requests to the device web service with HttpWebRequest and returns the
 * body as a string, or null on any failure. GetWSCredentialsFromPerpedes runs that request on a
 * worker task and parses the body as WebSocketCredentials. It returns null when there was no
 * answer or the text would not deserialize. The request and response strings pass through
 * properties that log each assignment.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.Networking;


public class HttpManager
{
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



    /// <summary>
    /// Get runs synchronously, so it runs on a worker task and the caller is not blocked until it
    /// completes or times out.
    /// </summary>
    public async Task<WebSocketCredentials> GetWSCredentialsFromPerpedes()
    {
        NetworkSettings settings = Manager.Instance.NetworkSettings;
        // Settings are read before Task.Run, so the worker uses the values captured at the time of
        // the call.
        ServerMessage = await Task.Run(() => Get(settings.Parameter, settings.HttpTimeout));
        // Null here means Get failed or timed out; the error was already logged inside Get.
        if (ServerMessage != null)
        {
            try
            {
                WebSocketCredentials wsc = JsonConvert.DeserializeObject<WebSocketCredentials>(ServerMessage);
                Debug.Log("Websocket credentials received");
                return wsc;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                Debug.LogWarning("Could not deserialize ServerMessage: " + ServerMessage);
                return null;
            }
        }
        else
        {
            Debug.LogError("No response from http request");
            return null;
        }
    }
    public string Get(string request, int timeout)
    {
        NetworkSettings settings = Manager.Instance.NetworkSettings;

        Debug.Log("Generating Client Message");

        ClientMessage = $"http://{settings.Url}:{settings.HttpPort}/PPWebService/{request}";
        try
        {
            Debug.Log("Sending Get Request");
            HttpWebRequest requestHttp = (HttpWebRequest)(WebRequest.Create(ClientMessage));
            if (requestHttp != null)
            {
                requestHttp.UserAgent = "ZALNOLIA PerPedes GUI";
                requestHttp.Headers.Add("Accept-Language", "de-DE,de;q=0.9,en-US;q=0.8,en;q=0.7");
                // HttpWebRequest.Timeout is in milliseconds; when it elapses, GetResponse throws a
                // WebException, which is caught below.
                requestHttp.Timeout = timeout;
                // The nested using blocks dispose the reader, stream and response even when the
                // body is returned from inside them.
                using (WebResponse response = requestHttp.GetResponse())
                {
                    using (System.IO.Stream stream = response.GetResponseStream())
                    {
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
            
        }
        catch (WebException ex)
        {
            Debug.LogException(ex);
            // A failed request answers null, as the other failures do.
            return null;
        }
        catch (Exception ex)
        {
            // Any other failure, such as a malformed URI from a bad Url setting, is logged and
            // also turned into null.
            Debug.LogException(ex);
            return null;
        } 
    }
}
