/*
 * An IDrawer that opens and closes a red GL line batch each time it is asked to draw.
 */
using UnityEngine;

public class PolygonDrawer : IDrawer
{
    public virtual void OnDraw()
    {
        GL.Begin(GL.LINES);
        GL.Color(Color.red);
        GL.PushMatrix();
        GL.PopMatrix();
        GL.End();
    }
}
