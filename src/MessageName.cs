/// <summary>
/// Names of the messages that UIAnim listens for.
/// </summary>
public class MessageName
{
    public const string Appear = "Appear";
    public const string Disappear = "Disappear";
}
