/// <summary>
/// Maps commands to message names and dispatches messages to them.
/// </summary>
public interface IController
{
    void RegisterCommands(ICommand kCmd, string[] strCmdNames);

    void RemoveCommands(ICommand kCmd, string[] strCmdNames);

    void ExecuteCommand(IMessage kMsg);
}
