// The game's HTTP loader (Http.inst.Load): GET, or POST of the given body, through System.Net.Http; answers reach their callbacks on the frame loop.
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class Http : MonoBehaviour
{
    private static Http instance;
    /// <summary>
    /// One client is shared by every request. Its own timeout is off because Send gives each
    /// request a CancellationTokenSource instead.
    /// </summary>
    private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
    // Requests sent whose answer has not been queued yet.
    private static int inFlight;

    /// <summary>
    /// Worker threads queue callbacks here, and Update runs them on the main thread, where Unity
    /// objects such as Texture2D must be made.
    /// </summary>
    private readonly ConcurrentQueue<Action> answers = new ConcurrentQueue<Action>();

    // A hidden object kept across scenes runs the callbacks; a new one is made after the old one is destroyed.
    public static Http inst
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("Http");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Http>();
            }
            return instance;
        }
    }

    /// <summary>
    /// A null body (no network, error status, timeout or exception) goes to onFail. Otherwise the
    /// body is decoded as UTF-8. Either callback may be null.
    /// </summary>
    public void Load(string url, Action<string> onSuccess, Action onFail, string data = null, int timeout = 30)
    {
        Send(url, data, timeout, bytes =>
        {
            if (bytes == null)
            {
                onFail?.Invoke();
                return;
            }
            onSuccess?.Invoke(Encoding.UTF8.GetString(bytes));
        });
    }

    // An image answer becomes a Texture2D; a body that is no PNG or JPEG, or does not match the given md5, is a failure.
    public void Load(string url, Action<Texture2D> onSuccess, Action onFail, string data, int timeout, string md5)
    {
        Send(url, data, timeout, bytes =>
        {
            // A texture is made only when bytes arrived and the hash matches. LoadImage replaces
            // the 2x2 size and returns false for data it cannot decode.
            Texture2D tex = bytes != null && Md5Matches(bytes, md5) ? new Texture2D(2, 2) : null;
            if (tex == null || !tex.LoadImage(bytes))
            {
                onFail?.Invoke();
                return;
            }
            tex.name = url;
            onSuccess?.Invoke(tex);
        });
    }

    private void Send(string url, string data, int timeout, Action<byte[]> onAnswer)
    {
        // The count goes up before the reachability check, so the immediate no-network answer is
        // still balanced by the decrement in Queue.
        Interlocked.Increment(ref inFlight);
        // Even with no network the failure is queued, not invoked, so callbacks always run from
        // Update and never inside Load.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Queue(() => onAnswer(null));
            return;
        }
        // A zero or negative timeout falls back to 30 seconds. One token covers both sending and
        // reading the body.
        int seconds = timeout > 0 ? timeout : 30;
        Task.Run(async () =>
        {
            byte[] result = null;
            string error = null;
            try
            {
                using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(seconds)))
                using (var request = new HttpRequestMessage(string.IsNullOrEmpty(data) ? HttpMethod.Get : HttpMethod.Post, url))
                {
                    if (!string.IsNullOrEmpty(data))
                    {
                        request.Content = new StringContent(data, Encoding.UTF8, "application/json");
                    }
                    using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            result = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        }
                        else
                        {
                            // On an error status the body is dropped and only the numeric code,
                            // such as 404, is logged.
                            error = ((int)response.StatusCode).ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // HttpClient reports cancellation as an OperationCanceledException, so the token
                // firing is logged as a timeout. In every failing case result stays null.
                error = e is OperationCanceledException ? "timed out after " + seconds + " s" : e.Message;
            }
            Queue(() =>
            {
                if (error != null)
                {
                    Debug.LogWarning("Http " + url + ": " + error);
                }
                onAnswer(result);
            });
        });
    }

    private void Queue(Action answer)
    {
        answers.Enqueue(answer);
        Interlocked.Decrement(ref inFlight);
    }

    private static bool Md5Matches(byte[] bytes, string md5)
    {
        if (string.IsNullOrEmpty(md5))
        {
            return true;
        }
        // Convert.ToHexString gives upper-case hex, so the comparison ignores case and lower-case
        // md5 strings match too.
        return string.Equals(Convert.ToHexString(MD5.HashData(bytes)), md5, StringComparison.OrdinalIgnoreCase);
    }

    private void Update()
    {
        // The queue is drained completely each frame, in the order the answers arrived.
        while (answers.TryDequeue(out Action answer))
        {
            answer();
        }
    }
}
