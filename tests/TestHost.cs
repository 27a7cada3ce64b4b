using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Foundation;
using UIKit;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Telbera.Tests;

/// <summary>
/// The device every test runs on: a sandbox under a temporary HOME, Forms initialised once as
/// the app does, the main run loop, and what the stand-in prints.
/// </summary>
public static class TestHost
{
    /// <summary>
    /// Runs when the test assembly loads, before any test touches the device.
    /// </summary>
    [ModuleInitializer]
    internal static void Start()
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
    /// The controller on top: the one the person sees.
    /// </summary>
    public static UIViewController Presented()
    {
        var controller = UIApplication.SharedApplication.KeyWindow.RootViewController;
        while (controller.PresentedViewController != null)
        {
            controller = controller.PresentedViewController;
        }

        return controller;
    }

    /// <summary>
    /// Runs the run loop until the condition holds, for the given time at most.
    /// </summary>
    public static void RunUntil(Func<bool> done, double seconds = 5)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done() && DateTime.UtcNow < end)
        {
            Run(0.05);
        }
    }
}

/// <summary>
/// The cloud stand-in on a free loopback port, with its own folder; stopped on Dispose.
/// </summary>
public sealed class Cloud : IDisposable
{
    readonly Process _server;

    public Cloud()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Folder = Path.Combine(TestHost.Home, "cloud-" + port);
        _server = Process.Start(new ProcessStartInfo("dotnet", $"CloudServer.dll \"{Folder}\" {port}")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardOutput = true,
        });
        _server.StandardOutput.ReadLine();
        Uri = new Uri($"http://127.0.0.1:{port}/");
    }

    public Uri Uri { get; }

    public string Folder { get; }

    public void Put(string path, string text)
    {
        using var client = new HttpClient();
        client.PutAsync(new Uri(Uri, path), new StringContent(text)).Result.EnsureSuccessStatusCode();
    }

    public void Dispose()
    {
        _server.Kill();
        _server.Dispose();
    }
}
