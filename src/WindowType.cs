/// <summary>
/// Small enums: one value each for window type and window effect, both 0, and two scroll
/// directions, Horizontal 0 and Vertical 1.
/// </summary>
public enum WindowType
{
    Window,
}

public enum WindowEffect
{
    None,
}

public enum ScrollDir
{
    Horizontal,
    Vertical,
}
