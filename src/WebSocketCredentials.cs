/// <summary>
/// Port and session values parsed from the HTTP answer; WsManager rejects a zero in either one.
/// </summary>
public class WebSocketCredentials
{
    public int[] Port { get; set; }
    public int[] Session { get; set; }
    public WebSocketCredentials()
    {
        Port = new int[1];
        Session = new int[1];
        Port[0] = 0;
        Session[0] = 0;
    }
}
