/*
 * Checks NetworkManager's WebSocket and HTTP POST paths against local servers: an echo WebSocket
 * service, the shared Serve helper that answers with the reversed body, and an unused port for
 * failures. Results are read from log lines and from a small Lua state whose OnPost stores the
 * callback's arguments for Got to return.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using LuaInterface;
using WebSocketSharp;
using WebSocketSharp.Server;
using Xunit;

public class NetworkTests
{
    class Echo : WebSocketBehavior
    {
        /// <summary>
        /// Echoes each message back so the client logs the text it sent.
        /// </summary>
        protected override void OnMessage(MessageEventArgs e) { Send(e.Data); }
    }

    /// <summary>
    /// NetworkMgr is read only when Game.Root tests true; otherwise the property is null.
    /// </summary>
    static NetworkManager Net { get { return Game.Root ? AppFacade.Instance.NetworkMgr : null; } }

    /// <summary>Lua whose OnPost keeps its arguments; Got() returns done, text, err.</summary>
    static LuaState Lua()
    {
        string f = Game.NewFolder() + "/post.lua";
        // done is compared with true so Got returns false, not nil, until OnPost has run.
        Game.Write(f, "function OnPost(t, e) done, text, err = true, t, e end\nfunction Got() return done == true, text, err end");
        LuaState st = new LuaState();
        st.DoFile(f);
        return st;
    }

    [Fact]
    public void SocketConnectsSendsReceivesAndCloses()
    {
        int port = HotUpdateTests.FreePort();
        WebSocketServer server = new WebSocketServer(IPAddress.Loopback, port);
        server.AddWebSocketService<Echo>("/echo");
        server.Start();
        try
        {
            // A fresh Guid stops the expected log line from matching a message logged by an
            // earlier test.
            string msg = "ping " + Guid.NewGuid();
            Net.Connect("ws://127.0.0.1:" + port + "/echo");
            Net.SendMessage(msg);
            Assert.True(Game.FramesUntil(() => Game.Logged("WebSocket message: " + msg)));
            Net.Close(CloseStatusCode.Normal);
            // 1000 is the WebSocket normal-closure code.
            Assert.True(Game.FramesUntil(() => Game.Logged("WebSocket closed: 1000")));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void DoPostCallsLuaWithTheAnswer()
    {
        LuaState st = Lua();
        string url;
        // The server reverses the request body, so "hello" comes back as "olleh".
        using (HotUpdateTests.Serve((p, b) => Encoding.UTF8.GetBytes(new string(b.Reverse().ToArray())), out url))
        {
            // A callback that is not a function must be tolerated; only the second post is
            // awaited.
            Net.DoPost(url, "hello", "not a function");
            Net.DoPost(url, "hello", st.GetFunction("OnPost"));
            Assert.True(Game.FramesUntil(() => (bool)st.GetFunction("Got").Call()[0]));
        }
        object[] got = st.GetFunction("Got").Call();
        Assert.Equal("olleh", got[1]);
        // err stays nil when the post succeeds.
        Assert.Null(got[2]);
    }

    [Fact]
    public void UnreachableAddressLogsTheErrorAndPostGetsIt()
    {
        LuaState st = Lua();
        string dead = "127.0.0.1:" + HotUpdateTests.FreePort();
        Net.Connect("ws://" + dead + "/echo");
        Net.DoPost("http://" + dead + "/", "hello", st.GetFunction("OnPost"));
        // 1006 is the WebSocket abnormal-closure code, used when no close frame was exchanged.
        Assert.True(Game.FramesUntil(() => (bool)st.GetFunction("Got").Call()[0] && Game.Logged("WebSocket closed: 1006")));
        // err is set when the post cannot reach the server.
        Assert.NotNull(st.GetFunction("Got").Call()[2]);
    }
}
