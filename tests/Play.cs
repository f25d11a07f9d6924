// Test helper: starts the example's game as a new process would and drives it with the
// example's commands, reading what they print and what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    static readonly StringWriter output = new StringWriter();
    static Dictionary<FieldInfo, object> initialStatics;

    /// <summary>A new start of the game, its static fields as a new process has them; fresh
    /// clears what earlier starts saved.</summary>
    public static void Boot(bool fresh = true, Action beforeStart = null)
    {
        Console.SetOut(output);
        Host.Stop();
        if (initialStatics == null)
        {
            initialStatics = typeof(GameModel).Assembly.GetTypes().Where(t => !t.Name.Contains("<"))
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        }
        foreach (KeyValuePair<FieldInfo, object> field in initialStatics)
        {
            field.Key.SetValue(null, field.Value);
        }
        Facebook.Unity.FB.LogOut();
        Facebook.Unity.FB.FriendsForTests = new Facebook.Unity.FacebookFriend[0];
        UnityEngine.Purchasing.StandInStore.PaysForTests = false;
        if (fresh)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
        if (beforeStart != null)
        {
            beforeStart();
            PlayerPrefs.Save();
        }
        Host.Start();
    }

    /// <summary>Runs the commands and returns what was printed meanwhile.</summary>
    public static string Do(params string[] commands)
    {
        foreach (string c in commands)
        {
            Host.Execute(c);
        }
        string printed = output.ToString();
        output.GetStringBuilder().Clear();
        return printed;
    }

    public static string Screen
    {
        get { return Host.ScreenText(); }
    }

    public static void Open(int world, int level)
    {
        Do("press Play", "press Open " + world, "press Level " + level, "press Start");
    }

    /// <summary>Starts a level made by the test, chosen as the level list does.</summary>
    public static void OpenCustom(string name, params int[] xyHeight)
    {
        LevelProfile level = new LevelProfile { name = name, group = "1" };
        for (int i = 0; i < xyHeight.Length; i += 3)
        {
            level.PutTile(xyHeight[i], xyHeight[i + 1], xyHeight[i + 2]);
        }
        Do("press Play", "press Open 1", "press Level 1");
        GameModel.levelToLoad = new TextAsset(level.ToString()) { name = name };
        Do("press Start");
    }

    /// <summary>The value a counter text shows on screen.</summary>
    public static string Shown(string name)
    {
        string line = Screen.Split('\n').FirstOrDefault(l => l.StartsWith("Text " + name + ": "));
        return line == null ? null : line.Substring(("Text " + name + ": ").Length);
    }

    /// <summary>The game's clock for shuffle refills: seconds since 2016-01-01 UTC.</summary>
    public static double Now()
    {
        return (DateTime.Now.ToUniversalTime() - new DateTime(2016, 1, 1)).TotalSeconds;
    }

    public class TileView
    {
        public string Sprite;
        public string At;
        public int X;
        public int Y;
        public bool Free;
        public string Line;
    }

    public static List<TileView> Tiles()
    {
        return Screen.Split('\n').Where(l => l.StartsWith("Tile ")).Select(l => l.Split(' '))
            .Select(p => new TileView { Sprite = p[1], At = p[3] + " " + p[4], X = int.Parse(p[3]), Y = int.Parse(p[4]), Free = p[5] == "free", Line = string.Join(" ", p) }).ToList();
    }

    /// <summary>Taps two free tiles with the same face; false when there is no such pair.</summary>
    public static bool MatchPair()
    {
        List<TileView> free = Tiles().Where(t => t.Free).ToList();
        var pair = free.GroupBy(t => t.Sprite).FirstOrDefault(g => g.Count() >= 2);
        if (pair == null)
        {
            return false;
        }
        Do("tap " + pair.First().At, "tap " + pair.Skip(1).First().At);
        return true;
    }
}

/// <summary>A small HTTP proxy on this machine answering each request by its URL; the game's web
/// requests reach it through the proxy setting.</summary>
public sealed class LocalWeb : IDisposable
{
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    readonly Func<string, string> answer;
    readonly IWebProxy original = HttpClient.DefaultProxy;
    public readonly List<string> Requests = new List<string>();

    public LocalWeb(Func<string, string> answer)
    {
        this.answer = answer;
        listener.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        try
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                try
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream);
                    string[] request = reader.ReadLine().Split(' ');
                    while (reader.ReadLine().Length > 0)
                    {
                    }
                    lock (Requests)
                    {
                        Requests.Add(request[1]);
                    }
                    string body = request[0] == "CONNECT" ? null : answer(request[1]);
                    byte[] bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    stream.Write(Encoding.ASCII.GetBytes((body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n"));
                    stream.Write(bytes);
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }
        catch (Exception)
        {
            // The listener was stopped.
        }
    }

    public void Dispose()
    {
        listener.Stop();
        HttpClient.DefaultProxy = original;
    }
}
