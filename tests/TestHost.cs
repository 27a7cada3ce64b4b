using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Foundation;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Telbera.Tests
{
    /// <summary>
    /// The device every test runs on: a sandbox under a temporary HOME, Forms initialised once as
    /// the app does, the main run loop, and what the stand-in prints.
    /// </summary>
    public static class TestHost
    {
        static TestHost()
        {
            var home = Path.Combine(Path.GetTempPath(), "telbera-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            NSUserDefaults.ResetStandardUserDefaults();
            Forms.Init();
        }

        public static string Home => Environment.GetEnvironmentVariable("HOME");

        /// <summary>
        /// Runs posted work and due timers on this thread, as the main run loop does.
        /// </summary>
        public static void Run(double seconds = 0.2)
        {
            NSRunLoop.Main.RunUntil(NSDate.FromTimeIntervalSinceNow(seconds));
        }

        /// <summary>
        /// What the action prints, while the run loop runs for the given time.
        /// </summary>
        public static string Printed(Action action, double seconds = 0.2)
        {
            var original = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(writer));
            try
            {
                action();
                Run(seconds);
            }
            finally
            {
                Console.SetOut(original);
            }

            return writer.ToString();
        }

        /// <summary>
        /// Starts the cloud stand-in on a free loopback port with its own folder.
        /// </summary>
        public static Process StartCloud(out Uri baseUri, out string folder)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            folder = Path.Combine(Home, "cloud-" + port);
            var server = Process.Start(new ProcessStartInfo("dotnet", $"CloudServer.dll \"{folder}\" {port}")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardOutput = true,
            });
            server.StandardOutput.ReadLine();
            baseUri = new Uri($"http://127.0.0.1:{port}/");
            return server;
        }
    }
}
