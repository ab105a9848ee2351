using System;

namespace NorraRia.Mobile.Core.Extensions
{
    public static class UrlExtensions
    {
        /// <summary>
        /// The address with its scheme and host taken from NORRARIA_API_URL, where that is set.
        /// </summary>
        public static string WithApiUrl(this string url)
        {
            var apiUrl = Environment.GetEnvironmentVariable("NORRARIA_API_URL");
            if (string.IsNullOrEmpty(apiUrl))
            {
                return url;
            }

            var api = new Uri(apiUrl);
            return new UriBuilder(url) { Scheme = api.Scheme, Host = api.Host, Port = api.Port }.Uri.ToString().TrimEnd('/');
        }
    }
}
