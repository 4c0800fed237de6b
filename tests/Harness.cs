// Test helpers: the server stand-in in its own process, the example's scene run in this process faster
// than real time, and whole copies of the example driven through their typed input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Example;
using UnityEngine;
using Xunit;

[CollectionDefinition("game", DisableParallelization = true)]
public class GameCollection { }

/// <summary>A fresh server stand-in and a fresh save for each test; the scene "combat" loaded.</summary>
[Collection("game")]
public abstract class GameTest : IDisposable
{
    static bool registered;
    readonly Process server;
    protected readonly int Port;
    protected readonly string Save = Path.Combine(Path.GetTempPath(), "zt-" + Guid.NewGuid().ToString("N") + ".es2");

    protected GameTest()
    {
        (server, Port) = StartServer();
        Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + Port);
        Environment.SetEnvironmentVariable("ES2_PATH", Save);
        Program.RealTime = false;
        PhotonNetwork.Disconnect();
        if (!registered) { Scene.Register(); registered = true; }
    }

    /// <summary>Loads the scene and waits until the lobby's own character stands in a room.</summary>
    protected void Start(bool named = true)
    {
        if (named) ES2.Save("Tester", "PlayerName");
        EngineDriver.LoadScene("combat");
        Until(() => OwnCharacterInRoom);
    }

    protected static bool OwnCharacterInRoom => PlayerController_Z.Instance != null && PlayerController_Z.Instance.Step_InPlayer >= 1 && PhotonNetwork.inRoom;

    /// <summary>The typed drag that turns a player at (x, z) facing that way toward a point (12 pixels of drag a degree).</summary>
    public static string DragToward(float x, float z, float facing, float toX, float toZ)
    {
        double turn = (Math.Atan2(toX - x, toZ - z) * 180 / Math.PI - facing + 540) % 360 - 180;
        return "drag " + (int)Math.Round(turn * 12) + " 0";
    }

    public void Dispose()
    {
        PhotonNetwork.Disconnect();
        try { server.Kill(); } catch (InvalidOperationException) { }
        File.Delete(Save);
    }

    static string Built(string project, string dll)
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        string config = dir.Parent.Name, root = dir.Parent.Parent.Parent.Parent.FullName;
        return Path.Combine(root, project, "bin", config, dir.Name, dll);
    }

    public static (Process, int) StartServer()
    {
        var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
        var p = Process.Start(new ProcessStartInfo("dotnet", "\"" + Built("stubs/PhotonServer", "PhotonServer.dll") + "\" --port " + port) { RedirectStandardOutput = true });
        p.StandardOutput.ReadLine();
        return (p, port);
    }

    /// <summary>Runs frames until the condition holds; false after the given game seconds.</summary>
    public static bool Until(Func<bool> condition, float seconds = 20)
    {
        for (float t = 0; t < seconds; t += Program.FrameTime)
        {
            if (condition()) return true;
            Program.Frame();
        }
        return condition();
    }

    public static void Do(params string[] lines) { foreach (var l in lines) Program.Run(l); }

    /// <summary>What the example prints for these lines.</summary>
    public static string Printed(params string[] lines) => Captured(() => Do(lines));

    public static string Captured(Action action)
    {
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { action(); } finally { Console.SetOut(old); }
        return sw.ToString();
    }

    public static T Find<T>() where T : Component => (T)Program.Find(typeof(T).Name);

    /// <summary>A whole copy of the example in its own process, driven through its typed input.</summary>
    public sealed class Copy : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        public readonly string Save = Path.Combine(Path.GetTempPath(), "zt-" + Guid.NewGuid().ToString("N") + ".es2");

        public Copy(int port, string name)
        {
            var info = new ProcessStartInfo("dotnet", "\"" + Built("example", "Example.dll") + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            info.Environment["PHOTON_SERVER"] = "127.0.0.1:" + port;
            info.Environment["ES2_PATH"] = Save;
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            Type("wait 2", "type UserSingleton.UserName_T " + name, "click UserSingleton.Confirm_PlayerName");
        }

        public void Type(params string[] lines) { foreach (var l in lines) process.StandardInput.WriteLine(l); }
        public string Output { get { lock (output) return output.ToString(); } }
        /// <summary>Whether the copy's process ended by itself, with exit code 0, within the seconds.</summary>
        public bool Ended(int seconds) => process.WaitForExit(seconds * 1000) && process.ExitCode == 0;

        /// <summary>Waits until the copy has printed the text after the mark; the output from the mark on.</summary>
        public bool Saw(string text, int seconds = 60, int from = 0)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until) { if (Output.IndexOf(text, from, StringComparison.Ordinal) >= 0) return true; Thread.Sleep(100); }
            return false;
        }

        /// <summary>Prints the screen and returns it.</summary>
        public string Show(string filter = "")
        {
            int from = Output.Length;
            Type("show " + filter, "wait 0.001");
            Saw("> wait 0.001", 30, from);
            string all = Output;
            int end = all.IndexOf("> wait 0.001", from, StringComparison.Ordinal);
            return end < 0 ? all.Substring(from) : all.Substring(from, end - from);
        }

        public void Dispose()
        {
            try { process.StandardInput.WriteLine("quit"); if (!process.WaitForExit(3000)) process.Kill(); } catch (Exception) { }
            File.Delete(Save);
        }
    }
}

/// <summary>Another player on the server, speaking the wire protocol directly.</summary>
public sealed class OtherPlayer : IDisposable
{
    readonly TcpClient tcp;
    readonly StreamWriter writer;
    public int Actor;

    public OtherPlayer(int port)
    {
        tcp = new TcpClient("127.0.0.1", port);
        writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
        var reader = new StreamReader(tcp.GetStream());
        new Thread(() =>
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    if (line.Contains("\"ev\":\"joined\"")) Actor = System.Text.Json.Nodes.JsonNode.Parse(line)["actor"].GetValue<int>();
            }
            catch (IOException) { }
        }) { IsBackground = true }.Start();
        Send("{\"op\":\"hello\",\"nick\":\"Other\"}");
    }

    public void Send(string json) => writer.WriteLine(json);

    /// <summary>Creates a room of the mode with the lobby-listed properties the game's own rooms have.</summary>
    public void Create(string name, string mode, int max, bool visible)
    {
        Send("{\"op\":\"create\",\"name\":\"" + name + "\",\"max\":" + max + ",\"open\":true,\"visible\":" + (visible ? "true" : "false") +
             ",\"props\":{\"r_mode\":[\"s\",\"" + mode + "\"],\"r_gameend\":[\"b\",false],\"r_initime\":[\"d\",0],\"r_blueteamkill\":[\"i\",0],\"r_redteamkill\":[\"i\",0],\"r_peoplecount\":[\"i\",0],\"r_zombiecount\":[\"i\",0],\"r_oncombat\":[\"b\",false]}" +
             ",\"lobbyProps\":[\"r_mode\",\"r_gameend\",\"r_initime\",\"r_blueteamkill\",\"r_redteamkill\",\"r_peoplecount\",\"r_oncombat\"],\"nick\":\"Other\",\"pprops\":{}}");
        for (int i = 0; i < 250 && Actor == 0; i++) Thread.Sleep(20);
    }

    public void Dispose() => tcp.Close();
}
