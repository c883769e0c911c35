/*
 * Runs the hot-update flow of Patching against a local HTTP server and checks what ends up under
 * persistentDataPath, then checks the store-page version check of UpdateVersion. FreePort and
 * Serve set up the loopback server, and each test's answer delegate records the requested paths so
 * the test can count fetches. Launch swaps in a fresh Patching pointed at a given URL, so each
 * launch starts from scratch. Each patching test ends with Launch(string.Empty), so later tests
 * are not pointed at a disposed server. Ver builds the version JSON, and local manifests are read
 * back as big-endian UTF-16.
 */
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
    /// <summary>
    /// Binding port 0 lets the OS pick an unused loopback port, which is read back and released.
    /// Callers use it both to host a server and as an address where nothing listens.
    /// </summary>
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
        // HttpListener requires a prefix that ends with a slash.
        url = "http://127.0.0.1:" + FreePort() + "/";
        HttpListener http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        // A single background thread serves requests one at a time. Disposing the listener makes
        // GetContext throw, which ends the loop through the empty catch. IsBackground keeps the
        // thread from holding the process open.
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext c = http.GetContext();
                    // The delegate receives only the absolute path, so query strings play no part
                    // in matching. The body is read to the end as text.
                    byte[] b = answer(c.Request.Url.AbsolutePath, new StreamReader(c.Request.InputStream).ReadToEnd());
                    // A null answer becomes a 404 with an empty body, and Close sends the response
                    // either way.
                    if (null == b) { c.Response.StatusCode = 404; } else { c.Response.OutputStream.Write(b, 0, b.Length); }
                    c.Response.Close();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        return http;
    }

    /// <summary>
    /// The more argument is inserted before the closing brace, so it must start with a comma. For
    /// example, Ver(2, ",\"assets\":{}") gives
    /// {"version":2,"productVersion":"1.0.0","engineVersion":"5.6","assets":{}}.
    /// </summary>
    static string Ver(int v, string more = "", string product = "1.0.0")
    {
        return "{\"version\":" + v + ",\"productVersion\":\"" + product + "\",\"engineVersion\":\"5.6\"" + more + "}";
    }

    /// <summary>A new Patching on Root with ResURL = url, as at a launch.</summary>
    static void Launch(string url)
    {
        GameObject root = Game.Root;
        // m_ResURL is private, so it is set on Root's GameMain through reflection before the new
        // Patching is added.
        typeof(GameMain).GetField("m_ResURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(root.GetComponent<GameMain>(), url);
        // DestroyImmediate removes the old component at once, so a later GetComponent<Patching>
        // finds only the new one.
        UnityEngine.Object.DestroyImmediate(root.GetComponent<Patching>());
        root.AddComponent<Patching>();
    }

    /// <summary>
    /// On the first launch the list, the bundle and the server manifest are downloaded and saved.
    /// On a second launch at the same version only version.manifest is fetched again.
    /// </summary>
    [Fact]
    public void HotUpdateDownloadsANewerPatchThenFindsItUpToDate()
    {
        // A first launch: no version file and no patch list yet.
        string dir = Application.persistentDataPath = Game.NewFolder(), url;
        // A bundle holding one RectTransform prefab; its byte length is the size listed for
        // ui.unity3d.
        byte[] bundle = Game.ZipBytes("assets/ui/login.prefab", ".: RectTransform");
        string list = Ver(2, ",\"assets\":{\"ui.unity3d\":{\"md5\":\"m\",\"size\":" + bundle.Length + "}}");
        ConcurrentBag<string> hits = new ConcurrentBag<string>();
        // Counts the requests for one path. Hits are added from the server thread, which is why
        // the bag is a concurrent collection.
        Func<string, int> asked = p => hits.Count(h => h == p);
        using (Serve((p, b) =>
        {
            hits.Add(p);
            // Only these three paths get an answer; any other request gets a 404.
            return p == "/version.manifest" ? Encoding.UTF8.GetBytes(Ver(2)) : p == "/PatchName.txt" ? Encoding.UTF8.GetBytes(list) : p == "/ui.unity3d" ? bundle : null;
        }, out url))
        {
            Launch(url);
            AppFacade.Instance.SendCommand("HotUpdate");
            Assert.True(Game.FramesUntil(() => File.Exists(dir + "/version.manifest") && File.ReadAllText(dir + "/version.manifest", Encoding.BigEndianUnicode) == Ver(2)));
            // The bundle is expected in a folder named from the server's productVersion and
            // version, 1.0.0 and 2 giving 1.0.0.2.
            Assert.Equal(bundle, File.ReadAllBytes(dir + "/1.0.0.2/ui.unity3d"));
            Assert.Contains("ui.unity3d", File.ReadAllText(dir + "/PatchName.txt", Encoding.BigEndianUnicode));

            Launch(url);
            AppFacade.Instance.SendCommand("HotUpdate");
            // The wait ends on the second manifest fetch. Ten more frames then give any further
            // request time to arrive before the counts are read.
            Assert.True(Game.FramesUntil(() => asked("/version.manifest") == 2));
            Player.Run(10);
            // Still one fetch each, because with equal versions neither the list nor the bundle is
            // fetched again.
            Assert.Equal(1, asked("/PatchName.txt"));
            Assert.Equal(1, asked("/ui.unity3d"));
        }
        // Leaves Root pointed at no server, so later tests do not reach this disposed listener.
        Launch(string.Empty);
    }

    /// <summary>
    /// The local manifest says 1.9.0 and the server says 1.10.0, both with version 1. In each round
    /// patching must call its end callback and leave the local file as it was.
    /// </summary>
    [Fact]
    public void PatchingThatFailsEndsWithoutSavingTheServerVersion()
    {
        string dir = Application.persistentDataPath = Game.NewFolder(), url;
        // Written in the same big-endian UTF-16 that the checks read back.
        File.WriteAllText(dir + "/version.manifest", Ver(1, "", "1.9.0"), Encoding.BigEndianUnicode);
        string list = null;
        ConcurrentBag<string> hits = new ConcurrentBag<string>();
        using (Serve((p, b) =>
        {
            hits.Add(p);
            // list is read on the server thread at request time, so setting it between rounds
            // changes the answer. While list is null PatchName.txt returns 404, and gone.unity3d
            // always returns 404.
            return p == "/version.manifest" ? Encoding.UTF8.GetBytes(Ver(1, "", "1.10.0")) : p == "/PatchName.txt" && null != list ? Encoding.UTF8.GetBytes(list) : null;
        }, out url))
        {
            // First the patch list is missing, then a file in it.
            foreach (string next in new[] { null, Ver(1, ",\"assets\":{\"gone.unity3d\":{\"md5\":\"m\",\"size\":1}}", "1.10.0") })
            {
                list = next;
                Launch(url);
                bool ended = false;
                // StartPatching is called directly with an end callback rather than through the
                // HotUpdate command.
                Game.Root.GetComponent<Patching>().StartPatching(() => ended = true);
                Assert.True(Game.FramesUntil(() => ended));
                Assert.Equal(Ver(1, "", "1.9.0"), File.ReadAllText(dir + "/version.manifest", Encoding.BigEndianUnicode));
            }
            // Each round fetched the list once, and only the second round asked for the file the
            // list names.
            Assert.Equal(2, hits.Count(h => h == "/PatchName.txt"));
            Assert.Equal(1, hits.Count(h => h == "/gone.unity3d"));
        }
        Launch(string.Empty);
    }

    /// <summary>
    /// No listener is on this port. Patching must still reach its end callback and must write no
    /// manifest.
    /// </summary>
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
        GameObject root = Game.Root;
        string f = Game.NewFolder() + "/check";
        // A bundle holding a prefab with UpdateVersion and VersionPop is written to a fresh folder
        // and loaded back from that file.
        File.WriteAllBytes(f, Game.ZipBytes("check.prefab", ".: UpdateVersion, VersionPop"));
        GameObject t = AssetBundle.LoadFromFile(f).LoadAsset<GameObject>("check");
        // The URL is set on the loaded template, and the instantiated clone is what gets returned.
        typeof(UpdateVersion).GetField("m_strStoreURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t.GetComponent<UpdateVersion>(), url);
        return UnityEngine.Object.Instantiate(t);
    }

    /// <summary>
    /// The page says 1.10 and the app says 1.9, and update must become 1. As text "1.10" sorts
    /// before "1.9", so the comparison has to be per number.
    /// </summary>
    [Fact]
    public void NewerStorePageSetsUpdateAndThePopQuits()
    {
        string url;
        Application.version = "1.9";
        // Every path gets the same page fragment.
        using (Serve((p, b) => Encoding.UTF8.GetBytes("<li itemprop=\"softwareVersion\" class=\"info-item-content\">1.10</li>"), out url))
        {
            GameObject go = CheckVersion(url);
            Assert.True(Game.FramesUntil(() => PlayerPrefs.GetInt("update") == 1));
            go.GetComponent<VersionPop>().click();
            // Run is expected to report zero of five frames after the click.
            Assert.Equal(0, Player.Run(5));
            UnityEngine.Object.DestroyImmediate(go);
        }
    }

    /// <summary>A self-signed certificate for localhost.</summary>
    const string SelfSigned = "MIICBjCCAW+gAwIBAgIUBY8QujiF+m2EAVZkOTJXZMDF5IkwDQYJKoZIhvcNAQELBQAwFDESMBAGA1UEAwwJbG9jYWxob3N0MCAXDTI2MTIxODE0MTcxMloYDzIxMjYxMTI0MTQxNzEyWjAUMRIwEAYDVQQDDAlsb2NhbGhvc3QwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBANgic51qH2OAMiikvQdlwGMGdlAagny58I1sGZOw/Yq8k6R8dSvC1s6/aGSEkJzEJcHnFkXcNy6KRrVf3yGUbz7Kgn0Br8vQl1F0UXxJVPdiCZmcAljK4tfacLuy0P23RbwgIHGIqFrg1vb3m3N3DZNQ95+F/ZdHY5nNdNrMIeYBAgMBAAGjUzBRMB0GA1UdDgQWBBRcJT7Q1MWBV9YxcrLWUXbV6A1AmTAfBgNVHSMEGDAWgBRcJT7Q1MWBV9YxcrLWUXbV6A1AmTAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBADLqWZqL0+GoM7prB3aSKj2htu2gAYbUYldfFGC+mqjkVmd7OQZA1BIXE4UcdqwhqIpZ1HBRiW3gV47IJcNmE5lFW+ZQX5KAOEOp4sXN56WQVp8DyNUCPuol16B/OWU+fwGkKQpAHqpB5kBiXlQclUqHWvCtP7TuDWQ+8a1P+Inl";

    [Fact]
    public void UnreachableStorePageLeavesUpdateAtZeroAndAnUntrustedCertificateIsRefused()
    {
        // update starts at 1 so the reset to 0 can be seen.
        PlayerPrefs.SetInt("update", 1);
        GameObject go = CheckVersion("http://127.0.0.1:" + FreePort() + "/");
        Assert.True(Game.FramesUntil(() => Game.Logged("WebException")));
        // One more frame runs after the logged error before update is read.
        Player.Frame();
        Assert.Equal(0, PlayerPrefs.GetInt("update"));

        var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(SelfSigned));
        var chain = new System.Security.Cryptography.X509Certificates.X509Chain();
        // The chain for this self-signed certificate fails to build. The callback, given the
        // matching RemoteCertificateChainErrors, must return false.
        Assert.False(chain.Build(cert));
        Assert.False(go.GetComponent<UpdateVersion>().MyRemoteCertificateValidationCallback(null, cert, chain, System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors));
        UnityEngine.Object.DestroyImmediate(go);
    }
}
