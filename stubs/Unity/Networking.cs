// Stand-in for UnityEngine.Networking.UnityWebRequest: a real HTTP GET, run on a background task.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private static readonly HttpClient client = new HttpClient();
        private readonly string uri;

        private UnityWebRequest(string uri)
        {
            this.uri = uri;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            // The request runs on a thread-pool task and sets result, error and isDone from there,
            // where Unity completes requests on the main thread between frames.
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.GetAsync(uri))
                    {
                        downloadHandler.text = await response.Content.ReadAsStringAsync();
                        if (response.IsSuccessStatusCode)
                        {
                            result = Result.Success;
                        }
                        else
                        {
                            error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                            result = Result.ProtocolError;
                        }
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                    result = Result.ConnectionError;
                }
                operation.isDone = true;
            });
            return operation;
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }
}
