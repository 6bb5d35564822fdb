// Stand-in for the Crestron processor SDK (Crestron.SimplSharp.Net.Https): sends each request for
// real with System.Net.Http. When HTTPS_BASE_URL is set, requests go to that scheme, host and port
// with their own path and query, so runs here reach a local server.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Crestron.SimplSharp.Net.Https
{
    public enum RequestType
    {
        Post
    }

    public enum ContentSource
    {
        ContentString
    }

    public enum HTTPS_CALLBACK_ERROR
    {
        COMPLETED,
        UNKNOWN_ERROR
    }

    public class UrlParser
    {
        public string Url { get; private set; }

        public void Parse(string url)
        {
            Url = url;
        }
    }

    public class HttpsHeaders
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public void SetHeaderValue(string name, string value)
        {
            Values[name] = value;
        }
    }

    public class HttpsClientRequest
    {
        public UrlParser Url { get; } = new UrlParser();
        public RequestType RequestType { get; set; }
        public HttpsHeaders Header { get; } = new HttpsHeaders();
        public ContentSource ContentSource { get; set; }
        public string ContentString { get; set; }
    }

    public class HttpsClientResponse
    {
        public int Code { get; internal set; }
        public string ContentString { get; internal set; }
    }

    public class HttpsClient : IDisposable
    {
        public enum DISPATCHASYNC_ERROR
        {
            PENDING
        }

        private int _requestsInFlight;
        // Dispose cancels the requests still in flight, and any sent after it.
        private readonly CancellationTokenSource _disposed = new CancellationTokenSource();

        public bool TimeoutEnabled { get; set; }
        /// <summary>Seconds.</summary>
        public int Timeout { get; set; }
        /// <summary>
        /// PeerVerification and HostVerification are stored but never read here, so every request
        /// gets HttpClientHandler's default certificate and host-name checks. Crestron's
        /// HttpsClient turns those checks on or off with these flags.
        /// </summary>
        public bool PeerVerification { get; set; }
        public bool HostVerification { get; set; }
        public bool AllowAutoRedirect { get; set; }

        public bool ProcessBusy
        {
            get { return Volatile.Read(ref _requestsInFlight) > 0; }
        }

        public DISPATCHASYNC_ERROR DispatchAsync(HttpsClientRequest request,
                                                 Action<HttpsClientResponse, HTTPS_CALLBACK_ERROR> callback)
        {
            Interlocked.Increment(ref _requestsInFlight);
            Task.Run(async delegate
            {
                HttpsClientResponse response = null;
                try
                {
                    response = await SendAsync(request);
                }
                catch (Exception)
                {
                    // No answer came: the callback gets a failure value and no response.
                }
                Interlocked.Decrement(ref _requestsInFlight);
                callback(response, response == null
                    ? HTTPS_CALLBACK_ERROR.UNKNOWN_ERROR
                    : HTTPS_CALLBACK_ERROR.COMPLETED);
            });
            return DISPATCHASYNC_ERROR.PENDING;
        }

        private async Task<HttpsClientResponse> SendAsync(HttpsClientRequest request)
        {
            var url = new Uri(request.Url.Url);
            string baseUrl = Environment.GetEnvironmentVariable("HTTPS_BASE_URL");
            if (!string.IsNullOrEmpty(baseUrl))
                url = new Uri(new Uri(baseUrl), url.PathAndQuery);

            using (var handler = new HttpClientHandler { AllowAutoRedirect = AllowAutoRedirect })
            using (var client = new HttpClient(handler))
            using (var message = new HttpRequestMessage(
                       new HttpMethod(request.RequestType.ToString().ToUpperInvariant()), url))
            {
                client.Timeout = TimeoutEnabled
                    ? TimeSpan.FromSeconds(Timeout)
                    : System.Threading.Timeout.InfiniteTimeSpan;
                message.Content = new StringContent(request.ContentString ?? "");
                foreach (var header in request.Header.Values)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (HttpResponseMessage answer = await client.SendAsync(message, _disposed.Token))
                {
                    return new HttpsClientResponse
                    {
                        Code = (int)answer.StatusCode,
                        ContentString = await answer.Content.ReadAsStringAsync()
                    };
                }
            }
        }

        public void Dispose()
        {
            _disposed.Cancel();
        }
    }
}
