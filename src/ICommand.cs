/// <summary>
/// Receives the messages it is registered for with the controller.
/// </summary>
public interface ICommand
{
    void OnMessage(IMessage kMsg);
}
