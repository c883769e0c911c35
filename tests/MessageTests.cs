/*
 * Exercises the controller's command registry with recording ICommand objects. Registering a
 * command twice for one name still delivers once. Removing names stops delivery only for those
 * names, and unknown names are ignored. A handler may also remove itself or send another command
 * while a dispatch is running.
 */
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
        // Registering a for Ping a second time must not double its deliveries, as Assert.Single
        // below shows.
        ctl.RegisterCommands(a, new[] { "Ping" });
        ctl.RegisterCommands(b, new[] { "Ping" });

        AppFacade.Instance.SendCommand("Ping", 7);
        Assert.Single(a.Got);
        Assert.Equal("Ping", a.Got[0].Name);
        Assert.Equal(7, a.Got[0].Body);
        Assert.Single(b.Got);

        // Unknown was never registered, so removing it must do nothing.
        ctl.RemoveCommands(a, new[] { "Ping", "Unknown" });
        AppFacade.Instance.SendCommand("Ping");
        AppFacade.Instance.SendCommand("Pong");
        // a got the first Ping, then only Pong, which it is still registered for.
        Assert.Equal(new[] { "Ping", "Pong" }, a.Got.ConvertAll(m => m.Name));
        Assert.Equal(2, b.Got.Count);
    }

    class SelfRemover : ICommand
    {
        public int Count;
        public void OnMessage(IMessage kMsg)
        {
            ++Count;
            // Removes itself during dispatch, so the second Once finds nothing to call.
            AppFacade.Instance.Controller.RemoveCommands(this, new[] { kMsg.Name });
        }
    }

    class Relay : ICommand
    {
        public void OnMessage(IMessage kMsg) { AppFacade.Instance.SendCommand("Relayed"); }
    }

    [Fact]
    public void HandlerMayRemoveItselfOrDispatchWhileDispatching()
    {
        SelfRemover r = new SelfRemover();
        AppFacade.Instance.Controller.RegisterCommands(r, new[] { "Once" });
        AppFacade.Instance.SendCommand("Once");
        AppFacade.Instance.SendCommand("Once");
        Assert.Equal(1, r.Count);

        // The handler after the relay still gets the first message.
        Recorder after = new Recorder();
        Recorder relayed = new Recorder();
        AppFacade.Instance.Controller.RegisterCommands(new Relay(), new[] { "Chain" });
        // after sits behind the relay, so the nested Relayed dispatch must not disturb delivery of
        // Chain to it.
        AppFacade.Instance.Controller.RegisterCommands(after, new[] { "Chain" });
        AppFacade.Instance.Controller.RegisterCommands(relayed, new[] { "Relayed" });
        AppFacade.Instance.SendCommand("Chain");
        Assert.Equal(new[] { "Chain" }, after.Got.ConvertAll(m => m.Name));
        Assert.Single(relayed.Got);
    }
}
