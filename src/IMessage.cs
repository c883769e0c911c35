/// <summary>
/// A named message with an optional body and type, passed from SendCommand to the commands.
/// </summary>
public interface IMessage
{
    string Name { get; }

    object Body { get; set; }

    string Type { get; set; }
}
