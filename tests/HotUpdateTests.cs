using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class HotUpdateTests
{
    internal static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>Answers each request with answer(path, body), 404 on null, until disposed.</summary>
    internal static HttpListener Serve(Func<string, string, byte[]> answer, out string url)
    {
        url = "http://127.0.0.1:" + FreePort() + "/";
        HttpListener http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext c = http.GetContext();
                    byte[] b = answer(c.Request.Url.AbsolutePath, new StreamReader(c.Request.InputStream).ReadToEnd());
                    if (null == b) { c.Response.StatusCode = 404; } else { c.Response.OutputStream.Write(b, 0, b.Length); }
                    c.Response.Close();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        return http;
    }

    static string Ver(int v, string more = "")
    {
        return "{\"version\":" + v + ",\"productVersion\":\"1.0.0\",\"engineVersion\":\"5.6\"" + more + "}";
    }

    /// <summary>A new Patching on Root with ResURL = url, as at a launch.</summary>
    static void Launch(string url)
    {
        GameObject root = Game.Root;
        typeof(GameMain).GetField("m_ResURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(root.GetComponent<GameMain>(), url);
        UnityEngine.Object.DestroyImmediate(root.GetComponent<Patching>());
        root.AddComponent<Patching>();
    }

    [Fact]
    public void HotUpdateDownloadsANewerPatchThenFindsItUpToDate()
    {
        string dir = Application.persistentDataPath = Game.NewFolder(), url;
        File.WriteAllText(dir + "/version.manifest", Ver(1), Encoding.BigEndianUnicode);
        File.WriteAllText(dir + "/PatchName.txt", Ver(1, ",\"assets\":{}"), Encoding.BigEndianUnicode);
        byte[] bundle = Game.ZipBytes("assets/ui/login.prefab", ".: RectTransform");
        string list = Ver(2, ",\"assets\":{\"ui.unity3d\":{\"md5\":\"m\",\"size\":" + bundle.Length + "}}");
        ConcurrentBag<string> hits = new ConcurrentBag<string>();
        Func<string, int> asked = p => hits.Count(h => h == p);
        using (Serve((p, b) =>
        {
            hits.Add(p);
            return p == "/version.manifest" ? Encoding.UTF8.GetBytes(Ver(2)) : p == "/PatchName.txt" ? Encoding.UTF8.GetBytes(list) : p == "/ui.unity3d" ? bundle : null;
        }, out url))
        {
            Launch(url);
            AppFacade.Instance.SendCommand("HotUpdate");
            Assert.True(Game.FramesUntil(() => File.ReadAllText(dir + "/version.manifest", Encoding.BigEndianUnicode) == Ver(2)));
            Assert.Equal(bundle, File.ReadAllBytes(dir + "/1.0.0.2/ui.unity3d"));
            Assert.Contains("ui.unity3d", File.ReadAllText(dir + "/PatchName.txt", Encoding.BigEndianUnicode));

            Launch(url);
            AppFacade.Instance.SendCommand("HotUpdate");
            Assert.True(Game.FramesUntil(() => asked("/version.manifest") == 2));
            Player.Run(10);
            Assert.Equal(1, asked("/PatchName.txt"));
            Assert.Equal(1, asked("/ui.unity3d"));
        }
        Launch(string.Empty);
    }

    [Fact]
    public void PatchingEndsAtOnceWhenTheServerIsUnreachable()
    {
        string dir = Application.persistentDataPath = Game.NewFolder();
        Launch("http://127.0.0.1:" + FreePort() + "/");
        bool ended = false;
        Game.Root.GetComponent<Patching>().StartPatching(() => ended = true);
        Assert.True(Game.FramesUntil(() => ended));
        Assert.False(File.Exists(dir + "/version.manifest"));
        Launch(string.Empty);
    }

    /// <summary>UpdateVersion from a prefab whose store page is url.</summary>
    static GameObject CheckVersion(string url)
    {
        string f = Game.NewFolder() + "/check";
        File.WriteAllBytes(f, Game.ZipBytes("check.prefab", ".: UpdateVersion, VersionPop"));
        GameObject t = AssetBundle.LoadFromFile(f).LoadAsset<GameObject>("check");
        typeof(UpdateVersion).GetField("m_strStoreURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t.GetComponent<UpdateVersion>(), url);
        return UnityEngine.Object.Instantiate(t);
    }

    [Fact]
    public void NewerStorePageSetsUpdateAndThePopQuits()
    {
        string url;
        Application.version = "1.2";
        using (Serve((p, b) => Encoding.UTF8.GetBytes("<li itemprop=\"softwareVersion\" class=\"info-item-content\">1.3</li>"), out url))
        {
            GameObject go = CheckVersion(url);
            Assert.True(Game.FramesUntil(() => PlayerPrefs.GetInt("update") == 1));
            go.GetComponent<VersionPop>().click();
            Assert.Equal(0, Player.Run(5));
            UnityEngine.Object.DestroyImmediate(go);
        }
    }

    [Fact]
    public void UnreachableStorePageLeavesUpdateAtZero()
    {
        PlayerPrefs.SetInt("update", 1);
        GameObject go = CheckVersion("http://127.0.0.1:" + FreePort() + "/");
        Assert.True(Game.FramesUntil(() => Game.Logged("WebException")));
        Player.Frame();
        Assert.Equal(0, PlayerPrefs.GetInt("update"));
        UnityEngine.Object.DestroyImmediate(go);
    }
}
