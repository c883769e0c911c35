/// <summary>
/// Marks the components that the facade keeps as managers.
/// </summary>
public interface IManager
{
}
