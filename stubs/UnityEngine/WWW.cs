// Stand-in for the Unity engine's WWW download: a real HTTP GET through HttpClient; `yield return www` waits until it is done.
using System;
using System.Collections;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Only error, LoadImageIntoTexture, waiting and Dispose are imitated; Unity's WWW also offers
    /// bytes, text, texture, progress and isDone.
    /// </summary>
    public class WWW : IEnumerator, IDisposable
    {
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task download;
        private string failure;
        private byte[] data;

        public WWW(string url)
        {
            download = Fetch(url);
        }

        private async Task Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await Networking.UnityWebRequest.Client.GetAsync(url, cancel.Token))
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        // Null while downloading and after success.
        public string error { get { return download.IsCompleted ? failure : null; } }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (!download.IsCompleted || failure != null || data == null || data.Length == 0)
            {
                Debug.LogError("WWW.LoadImageIntoTexture: no image data was downloaded");
                return;
            }
            texture.SetImage(data);
        }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return !download.IsCompleted;
        }

        public void Reset()
        {
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
