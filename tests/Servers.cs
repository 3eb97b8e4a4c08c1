using System;
using System.IO;
using System.Net;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// Starts the stand-in servers once, where App.config's JalnoRoApiBaseUrl and VatFinderServiceUrl point,
    /// with a copy of the VIES register that tests may add to.
    /// </summary>
    public static class Servers
    {
        public const string Token = "test-token";
        public static readonly string RegisterFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "-register.txt");

        private static readonly Lazy<bool> started = new Lazy<bool>(() =>
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vies-register.txt"), RegisterFile);
            StandIn.Program.Start("http://127.0.0.1:18091/", Token, RegisterFile);
            return true;
        });

        public static void Start() => _ = started.Value;

        /// <summary>
        /// A server at EmptyBodyUrl that answers every request with 200 and an empty body.
        /// </summary>
        public const string EmptyBodyUrl = "http://127.0.0.1:18093/";
        private static readonly Lazy<bool> emptyStarted = new Lazy<bool>(() =>
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(EmptyBodyUrl);
            listener.Start();
            new Thread(() => { while (true) listener.GetContext().Response.Close(); }) { IsBackground = true }.Start();
            return true;
        });

        public static void StartEmptyBody() => _ = emptyStarted.Value;
    }
}
