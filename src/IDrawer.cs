/// <summary>
/// Something Screen2DDrawer draws after its camera renders.
/// </summary>
public interface IDrawer
{
    void OnDraw();
}
