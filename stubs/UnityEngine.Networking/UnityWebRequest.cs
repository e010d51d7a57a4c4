// Stand-in for the Unity engine's UnityWebRequest: a real HTTP GET through HttpClient, waited on as an AsyncOperation.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] data;

        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    internal class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task task;

        internal UnityWebRequestAsyncOperation(Task task)
        {
            this.task = task;
        }

        public override bool isDone { get { return task.IsCompleted; } }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request here shares one client and gives up after 30 seconds, while Unity's
        /// UnityWebRequest has no timeout unless its timeout property is set.
        /// </summary>
        internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly string url;
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private Task task;
        private string failure;
        private bool networkFailure;

        private UnityWebRequest(string url)
        {
            this.url = url;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public DownloadHandler downloadHandler { get; }

        // A failed connection (or timeout); an HTTP error status is not one.
        public bool isNetworkError { get { return Done && networkFailure; } }

        public string error { get { return Done ? failure : null; } }

        private bool Done { get { return task != null && task.IsCompleted; } }

        public AsyncOperation SendWebRequest()
        {
            // A second call here returns another operation on the same send, while Unity throws
            // when a request is sent twice.
            if (task == null)
            {
                task = Send();
            }
            return new UnityWebRequestAsyncOperation(task);
        }

        private async Task Send()
        {
            try
            {
                using (HttpResponseMessage response = await Client.GetAsync(url, cancel.Token))
                {
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                networkFailure = true;
                failure = e.Message;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
