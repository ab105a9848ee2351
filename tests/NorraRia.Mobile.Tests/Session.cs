using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using NorraRia.BookingService;
using NorraRia.Mobile;
using NorraRia.Mobile.Services.Classes;

namespace NorraRia.Mobile.Tests
{
    /// <summary>
    /// One test's world: the booking service stand-in on a free port of 127.0.0.1, a fresh data
    /// folder, and the phone stand-in running the real App against them.
    /// </summary>
    public sealed class Session : IDisposable
    {
        private readonly StringWriter _console = new StringWriter();
        private readonly TextWriter _stdout = Console.Out;
        private readonly WebApplication _service;

        public Session()
        {
            _service = BookingServiceHost.Build(new[] { "--urls", "http://127.0.0.1:0" }, Path.Combine(AppContext.BaseDirectory, "data.json"));
            Task.Run(() => _service.StartAsync()).Wait();
            Url = _service.Urls.First();
            Store = (Store) _service.Services.GetService(typeof(Store));
            DataFolder = Directory.CreateTempSubdirectory("norraria").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Environment.SetEnvironmentVariable("NORRARIA_API_URL", Url);
            typeof(App).GetField("database", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
            App.StopCountDownTimer();
            Console.SetOut(_console);
            Phone = NorraRia.Phone.Phone.Start();
        }

        public string Url { get; }
        public Store Store { get; }
        public string DataFolder { get; }
        public NorraRia.Phone.Phone Phone { get; private set; }

        /// <summary>
        /// What was printed: the stand-ins' launcher, badge, sms and push lines.
        /// </summary>
        public string Printed => _console.ToString();

        /// <summary>
        /// Types the touches one after another and returns the last screen.
        /// </summary>
        public string Do(params string[] touches)
        {
            var screen = Phone.Screen();
            foreach (var touch in touches)
                screen = Phone.Do(touch);
            return screen;
        }

        /// <summary>
        /// The phone loses the booking service, or finds it again: the app's calls go to a port of
        /// this machine where nothing listens, or back to the stand-in.
        /// </summary>
        public void Offline(bool offline = true)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var nowhere = $"http://127.0.0.1:{((IPEndPoint) listener.LocalEndpoint).Port}";
            listener.Stop();
            Environment.SetEnvironmentVariable("NORRARIA_API_URL", offline ? nowhere : Url);
            App.ApiService = new OnlineBookingService();
        }

        public string LogIn(string salon = "Norra Ria Central", string mobile = "07700900001", string pin = "1234") =>
            Do($"tap {salon}", "tap Login", $"type 1 {mobile}", $"type 2 {pin}", "tap Login");

        /// <summary>
        /// The app starts again on the same phone, as after it was closed.
        /// </summary>
        public string Restart()
        {
            Phone = NorraRia.Phone.Phone.Start();
            return Phone.Screen();
        }

        public void Dispose()
        {
            App.StopCountDownTimer();
            Console.SetOut(_stdout);
            Task.Run(() => _service.StopAsync()).Wait();
            Directory.Delete(DataFolder, true);
        }
    }
}
