/*
 * Wraps one shared HttpClient for JSON calls to the app's API. Init must run before any call: it
 * creates the client with a fixed callfor header and hands it to the nested BaseClient. It also
 * keeps the Token header in step with the logged-in user through LoginHelper.LoginDetailChanged
 * and routes request errors to CatchError for logging. The public helpers add a relative path to
 * the given base address, the environment address or a fixed fallback. When a request fails they
 * return default values instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ConclaveApp.Helpers
{
    static class NewClient
    {
        static BaseClient Client;
        static HttpClient httpClient;
        // The API base address from CONCLAVE_API_URL; when it is not set, the address below.
        static readonly string ApiUrl = Environment.GetEnvironmentVariable("CONCLAVE_API_URL");
        public static void Init()
        {
            httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("callfor", "app");

            Client = new BaseClient(httpClient);

            // Removes and then adds, so only one token value is sent; after logout, loginDetails
            // is null and the added value is null.
            LoginHelper.LoginDetailChanged += (loginDetails) =>
            {
                httpClient.DefaultRequestHeaders.Remove("Token");
                httpClient.DefaultRequestHeaders.Add("Token", loginDetails?.UserToken);
            };


            Client.OnErrorOccurred += CatchError;

        }

        static void CatchError(Exception exception, string Url, HttpResponseMessage response)
        {
            try
            {
                // Logging is skipped when there is no response, meaning the request itself failed,
                // and on a request timeout.
                if (response == null || response.StatusCode == HttpStatusCode.RequestTimeout)
                    return;

                var dict = new Dictionary<string, string> { { "URL", Url } };
                // Blocks on reading the request body so the logged entry shows what was sent.
                dict.Add("Content", response.RequestMessage?.Content?.ReadAsStringAsync().Result);
                AppCenterMethods.TrackError(exception, dict);
            }
            catch (Exception x)
            {
                AppCenterMethods.TrackError(x);
            }
        }
        /// <summary>
        /// The base is chosen in order: the argument, then CONCLAVE_API_URL, then the fallback. The
        /// path is appended as is, with no slash added, so Url "events" with neither of the first
        /// two set becomes the fallback followed by "events".
        /// </summary>
        public static Task<TResult> GetDataAsync<TResult>(string Url,string BaseUrl=null) => Client.GetDataAsync<TResult>((BaseUrl??ApiUrl ?? "https://api.eventhub.example/")  + Url);
        public static Task<TResult> PostDataAsync<TSender,TResult>(TSender sender,string Url, string BaseUrl = null) => Client.PostDataAsync<TSender,TResult>(sender,(BaseUrl ?? ApiUrl ?? "https://api.eventhub.example/")  + Url);

        /// <summary>
        /// Returns the parsed body together with the value of one response header, matched by name
        /// with case ignored. On any failure both parts are default and the error is logged.
        /// </summary>
        public static async Task<(TResult, string)> PostDataWithHeaderAsync<TSender, TResult>(TSender sender, string Url,string HeaderKey, string BaseUrl = null)
        {
            TResult result = default(TResult);
            string Header = null;
            HttpResponseMessage response=null;
            try
            {
                response = await Client.PostAndGetHttpResponseMessageAsync<TSender>(sender, (BaseUrl ?? ApiUrl ?? "https://api.eventhub.example/") + Url).ConfigureAwait(false);

                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                result = JsonConvert.DeserializeObject<TResult>(content);


                // When the header is missing, FirstOrDefault yields a default pair whose Value is
                // null, so Header stays null.
                Header = response.Headers.FirstOrDefault(x => string.Equals(x.Key, HeaderKey, StringComparison.OrdinalIgnoreCase)).Value?.FirstOrDefault();

            }
            catch (Exception ee)
            {
                CatchError(ee, BaseUrl + Url, response);
            }
            finally
            {
                // Disposed here because PostAndGetHttpResponseMessageAsync returns the response
                // without disposing it.
                response?.Dispose();
            }
          
            return (result, Header);
        }
        /// <summary>
        /// Uses the shared client with no base prefix, so Url must be absolute; errors go to the
        /// caller, not to CatchError.
        /// </summary>
        public static Task<Stream> GetStreamAsync(string Url) => httpClient.GetStreamAsync(Url);

        /// <summary>
        /// Does the HTTP work. Each method catches its own exceptions, reports them through
        /// OnErrorOccurred with the URL and any response, and returns a default or null instead of
        /// throwing.
        /// </summary>
        private class BaseClient
        {
            private readonly HttpClient httpClient;

            public delegate void OnErrorOccurredDelegate(Exception exception, string Url, HttpResponseMessage responseMessage);

            public event OnErrorOccurredDelegate OnErrorOccurred;

            public BaseClient(HttpClient client)
            {
                httpClient = client;
            }

            public BaseClient() : this(new HttpClient())
            {

            }

            public BaseClient(Uri BaseAddress) : this(new HttpClient() { BaseAddress = BaseAddress })
            {

            }

            /// <summary>
            /// A non-success status throws in EnsureSuccessStatusCode, so the caller gets
            /// default(TResult), for example null for a class or 0 for an int.
            /// </summary>
            public async Task<TResult> GetDataAsync<TResult>(string Url)
            {
                TResult result = default(TResult);
                HttpResponseMessage response = null;
                try
                {
                    response = await httpClient.GetAsync(Url).ConfigureAwait(false);
                    response.EnsureSuccessStatusCode();

                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    result = JsonConvert.DeserializeObject<TResult>(content);

                }
                catch (Exception e)
                {
                   OnErrorOccurred?.Invoke(e, Url, response);
                }
                finally
                {
                    response?.Dispose();
                }
                return result;
            }

            public async Task<TResult> PostDataAsync<TSender, TResult>(TSender obj,string Url)
            {
                TResult result = default(TResult);
                HttpResponseMessage response = null;
                try
                {
                    // The request body is the object serialised to JSON, sent as UTF-8 with a JSON
                    // content type.
                    var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
                    response = await httpClient.PostAsync(Url, content).ConfigureAwait(false);

                    response.EnsureSuccessStatusCode();

                    var responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    result = JsonConvert.DeserializeObject<TResult>(responseText);

                }
                catch (Exception e)
                {
                    OnErrorOccurred?.Invoke(e, Url, response);
                }
                finally
                {
                    response?.Dispose();
                }
                return result;
            }





            /// <summary>
            /// Blocks the calling thread until the response arrives. A failed status is reported,
            /// but the response is still returned and the caller must dispose it.
            /// </summary>
            public HttpResponseMessage GetHttpResponseMessage(string Url)
            {
                HttpResponseMessage response = null;
                try
                {
                    response = httpClient.GetAsync(Url).Result;
                    response.EnsureSuccessStatusCode();
                }
                catch (Exception e)
                {
                    OnErrorOccurred?.Invoke(e, Url, response);
                }
                return response;
            }

            /// <summary>
            /// The caller owns the returned response and must dispose it; a non-success response is
            /// reported but still returned.
            /// </summary>
            public async Task<HttpResponseMessage> GetHttpResponseMessageAsync(string Url, CancellationToken token)
            {
                HttpResponseMessage response=null;
                try
                {
                   response = await httpClient.GetAsync(Url, token).ConfigureAwait(false);
                    response.EnsureSuccessStatusCode();
                }
                catch (Exception e)
                {
                    OnErrorOccurred?.Invoke(e, Url, response);
                }
                return response;
            }


            /// <summary>
            /// Unlike the other methods, this one does not check the status code; the caller does
            /// that and owns the response.
            /// </summary>
            public async Task<HttpResponseMessage> PostAndGetHttpResponseMessageAsync<TSender>(TSender obj, string Url)
            {
                HttpResponseMessage response = null;
                try
                {
                    var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
                   response = await httpClient.PostAsync(Url, content).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    OnErrorOccurred?.Invoke(e, Url, response);
                }
                return response;
            }
            /// <summary>
            /// Posts through the shared NewClient.Client instead of this instance. The caller's
            /// function reads the header, and a null function or null result leaves it default.
            /// </summary>
            public async Task<(TResult, THeader)> PostDataWithHeaderAsync<TSender, TResult, THeader>(TSender sender, string Url, Func<HttpResponseHeaders, THeader> GetHeaderFunc) where THeader : class
            {
                TResult result = default(TResult);
                THeader Header = default(THeader);
                HttpResponseMessage response=null;
                try
                {
                    response = await NewClient.Client.PostAndGetHttpResponseMessageAsync<TSender>(sender, Url).ConfigureAwait(false);

                    response.EnsureSuccessStatusCode();

                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    result = JsonConvert.DeserializeObject<TResult>(content);


                    Header = GetHeaderFunc?.Invoke(response.Headers) ?? default(THeader);

                }
                catch (Exception e)
                {
                    CatchError(e, Url, response);
                }
                finally
                {
                    response?.Dispose();
                }
                return (result, Header);
            }
        }


    }
}
