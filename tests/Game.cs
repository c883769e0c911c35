using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

/// <summary>
/// Starts the program once for all tests, as the example host does, and gives each test a clean
/// data folder when it needs one.
/// </summary>
static class Game
{
    static GameObject s_Root;
    public static readonly List<string> Logs = new List<string>();

    public static GameObject Root
    {
        get
        {
            if (!s_Root)
            {
                Application.logMessageReceived += (text, stack, type) => { lock (Logs) { Logs.Add(type + ": " + text); } };
                Application.dataPath = Host.FindAssets();
                s_Root = Host.Boot(string.Empty);
                Player.Frame();
            }
            return s_Root;
        }
    }

    /// <summary>A new empty folder under the temp folder, all lower case (bundle paths are).</summary>
    public static string NewFolder()
    {
        string strPath = Path.Combine(Path.GetTempPath(), "programtests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(strPath);
        return strPath;
    }

    /// <summary>Points the program at a new empty data folder (bundles under its StreamingAssets).</summary>
    public static string UseData()
    {
        GameObject root = Root;
        Application.dataPath = NewFolder();
        Application.streamingAssetsPath = Application.dataPath + "/streamingassets";
        return Application.dataPath;
    }

    public static void Write(string strFile, string strText)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(strFile));
        File.WriteAllText(strFile, strText);
    }

    /// <summary>Starts a LuaManager over the tests' Data folder, as StartUp adds it.</summary>
    public static LuaManager StartLua()
    {
        GameObject root = Root;
        Application.dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        AppFacade.Instance.RemoveManager<LuaManager>();
        Player.Frame();
        return AppFacade.Instance.AddManager<LuaManager>();
    }

    /// <summary>A bundle file: a zip of (entry name, text) pairs.</summary>
    public static void Zip(string strFile, params string[] entries)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(strFile));
        File.WriteAllBytes(strFile, ZipBytes(entries));
    }

    public static byte[] ZipBytes(params string[] entries)
    {
        MemoryStream ms = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create))
        {
            for (int i = 0; i < entries.Length; i += 2)
            {
                using (StreamWriter w = new StreamWriter(zip.CreateEntry(entries[i]).Open()))
                {
                    w.Write(entries[i + 1]);
                }
            }
        }
        return ms.ToArray();
    }

    /// <summary>Runs frames until the condition holds, for some seconds at most; tells whether it holds.</summary>
    public static bool FramesUntil(Func<bool> cond, double seconds = 10)
    {
        System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
        while (!cond() && sw.Elapsed.TotalSeconds < seconds)
        {
            Player.Frame();
            System.Threading.Thread.Sleep(1);
        }
        return cond();
    }

    public static bool Logged(string strText)
    {
        lock (Logs) { return Logs.Exists(l => l.Contains(strText)); }
    }
}
