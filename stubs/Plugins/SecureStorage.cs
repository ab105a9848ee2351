// Stand-in for Xamarin.Essentials' SecureStorage, which throws off a phone: it keeps the values in a
// plain JSON file under the app's data folder. Only the members that the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly object Lock = new object();

        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SecureStorage.json");

        public static Task<string> GetAsync(string key)
        {
            lock (Lock)
            {
                return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            lock (Lock)
            {
                var values = Read();
                values[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
                return Task.CompletedTask;
            }
        }

        private static Dictionary<string, string> Read() =>
            File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
    }
}
