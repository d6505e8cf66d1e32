// Test helpers: a fresh start of the game in its own home folder, the host's commands with their
// output, and the web stand-in run as its own process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Sim
{
    public static string Home { get; private set; }

    /// <summary>A new machine (a fresh home folder) unless keepHome, then the game's start.</summary>
    public static void Start(AppStore store = AppStore.None, bool web = false, bool keepHome = false)
    {
        if (!keepHome || Home == null)
        {
            Home = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
        }
        Environment.SetEnvironmentVariable("HOME", Home);
        Environment.SetEnvironmentVariable("WEB_STANDIN_URL", web ? WebStandIn.Url : null);
        if (web) WebStandIn.ClearLog();
        PlayerLoop.Reset();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        UnityPurchasing.paid = false;
        UIAbout.unlocked = false;
        UIAbout.koins = 0;
        UIAbout.iapReady = false;
        UIAbout.expiration = "";
        Analytiks.session = 1;
        UISettings.defaultLanguage = 0;
        LanguageManager.loadedLang = -1;
        Scenes.appStore = store;
        Program.Start();
    }

    /// <summary>Runs host commands and gives what they printed.</summary>
    public static string Run(params string[] commands)
    {
        TextWriter old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { foreach (string c in commands) Program.Execute(c); }
        finally { Console.SetOut(old); }
        return output.ToString();
    }

    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    public static T Find<T>(string name) where T : class
    {
        foreach (GameObject go in PlayerLoop.Objects) if (go.name == name) return go.GetComponent<T>();
        return null;
    }

    public static string Documents(params string[] parts) =>
        Path.Combine(Home, "Documents", "Library", "Application Support", "quabeTix Games", "Perspectrip", Path.Combine(parts));
}

/// <summary>The web stand-in, started once for the tests that need it.</summary>
public static class WebStandIn
{
    static Process process;
    static readonly List<string> log = new List<string>();
    static string url;

    public static string Url { get { if (url == null) Launch(); return url; } }

    public static string Log { get { lock (log) return string.Join("\n", log); } }
    /// <summary>The log once it holds the text, or after 5 s: the stand-in prints on its own time.</summary>
    public static string LogHaving(string text)
    {
        for (int i = 0; i < 50 && !Log.Contains(text); i++) System.Threading.Thread.Sleep(100);
        return Log;
    }

    public static void ClearLog() { lock (log) log.Clear(); }

    static void Launch()
    {
        int port = FakeServer.FreePort();
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs", "WebServers"))) dir = Path.GetDirectoryName(dir);
        string dll = Path.Combine(dir, "stubs", "WebServers", "bin", "Debug", "net10.0", "WebServers.dll");
        var ready = new System.Threading.ManualResetEventSlim();
        process = new Process { StartInfo = new ProcessStartInfo("dotnet", $"\"{dll}\" {port}") { RedirectStandardOutput = true, UseShellExecute = false } };
        process.OutputDataReceived += (s, e) => { if (e.Data == null) return; lock (log) log.Add(e.Data); if (e.Data.StartsWith("Listening")) ready.Set(); };
        process.Start();
        process.BeginOutputReadLine();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { process.Kill(); } catch (InvalidOperationException) { } };
        Assert.True(ready.Wait(TimeSpan.FromSeconds(30)), "web stand-in did not start");
        url = "http://127.0.0.1:" + port;
    }
}

/// <summary>A web server of the test's own, for answers the web stand-in never gives: each request's
/// path goes to answer, and a null answer is a 404.</summary>
public static class FakeServer
{
    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public static string Serve(Func<string, string> answer)
    {
        int port = FreePort();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        System.Threading.Tasks.Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                string body = answer(ctx.Request.Url.AbsolutePath);
                if (body == null) ctx.Response.StatusCode = 404;
                else { byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body); ctx.Response.OutputStream.Write(bytes, 0, bytes.Length); }
                ctx.Response.Close();
            }
        });
        return "http://127.0.0.1:" + port;
    }
}
