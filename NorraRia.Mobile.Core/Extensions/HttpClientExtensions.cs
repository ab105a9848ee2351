using System.Net.Http;
using System.Net.Http.Headers;

namespace NorraRia.Mobile.Core.Extensions
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Tells the booking service who calls: the client's mobile number, or the remote access key.
        /// </summary>
        public static void SetAuthorizationHeader(this HttpClient httpClient, string key)
        {
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", key);
        }
    }
}
