/*
 * An IDrawer that draws one red GL line segment from StartPos to EndPos. By default it is a unit
 * segment from the origin straight up, and callers move it by setting the two properties.
 */
using UnityEngine;

public class LineDrawer : IDrawer
{
    private Vector3 mStartPos = Vector3.zero;
    private Vector3 mEndPos = Vector3.up;
    public virtual void OnDraw()
    {
        GL.Begin(GL.LINES);
        GL.Color(Color.red);
        GL.PushMatrix();
        // GL.LINES consumes vertices in pairs, so these two make exactly one segment.
        GL.Vertex(StartPos);
        GL.Vertex(EndPos);
        GL.PopMatrix();
        GL.End();
    }

    public Vector3 StartPos
    {
        get
        {
            return mStartPos;
        }
        set
        {
            mStartPos = value;
        }
    }

    public Vector3 EndPos
    {
        get
        {
            return mEndPos;
        }
        set
        {
            mEndPos = value;
        }
    }
}
