using System.Collections.Generic;
using Xunit;

public class MessageTests
{
    class Recorder : ICommand
    {
        public readonly List<IMessage> Got = new List<IMessage>();
        public void OnMessage(IMessage kMsg) { Got.Add(kMsg); }
    }

    [Fact]
    public void SendCommandReachesEachRegisteredCommandUntilRemoved()
    {
        Recorder a = new Recorder();
        Recorder b = new Recorder();
        IController ctl = AppFacade.Instance.Controller;
        ctl.RegisterCommands(a, new[] { "Ping", "Pong" });
        ctl.RegisterCommands(a, new[] { "Ping" });
        ctl.RegisterCommands(b, new[] { "Ping" });

        AppFacade.Instance.SendCommand("Ping", 7);
        Assert.Single(a.Got);
        Assert.Equal("Ping", a.Got[0].Name);
        Assert.Equal(7, a.Got[0].Body);
        Assert.Single(b.Got);

        ctl.RemoveCommands(a, new[] { "Ping", "Unknown" });
        AppFacade.Instance.SendCommand("Ping");
        AppFacade.Instance.SendCommand("Pong");
        Assert.Equal(new[] { "Ping", "Pong" }, a.Got.ConvertAll(m => m.Name));
        Assert.Equal(2, b.Got.Count);
    }

    class SelfRemover : ICommand
    {
        public int Count;
        public void OnMessage(IMessage kMsg)
        {
            ++Count;
            AppFacade.Instance.Controller.RemoveCommands(this, new[] { kMsg.Name });
        }
    }

    [Fact]
    public void HandlerMayRemoveItselfWhileDispatching()
    {
        SelfRemover r = new SelfRemover();
        AppFacade.Instance.Controller.RegisterCommands(r, new[] { "Once" });
        AppFacade.Instance.SendCommand("Once");
        AppFacade.Instance.SendCommand("Once");
        Assert.Equal(1, r.Count);
    }
}
