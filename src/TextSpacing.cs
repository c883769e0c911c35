/*
 * A mesh effect that spreads the characters of a Text on the same GameObject apart by an amount
 * scaled to its font size. ModifyMesh reads the text's triangle stream, ModifyVertices shifts each
 * character's six vertices horizontally, and the stream is written back. Each line is also shifted
 * back according to the alignment, so left, centre or right alignment is kept.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/Text Spacing", 14)]
public class TextSpacing : BaseMeshEffect
{
    [SerializeField]
    private float m_spacing = 0;

    protected TextSpacing()
    {
    }

    public float spacing
    {
        get { return m_spacing; }
        set
        {
            // Equal values return early so that setting the same spacing does not rebuild the
            // mesh; otherwise SetVerticesDirty makes the graphic regenerate and call ModifyMesh.
            if (m_spacing == value)
                return;
            m_spacing = value;
            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
            return;

        // GetUIVertexStream yields six vertices per quad (two triangles), which ModifyVertices
        // relies on; the Clear before re-adding keeps the old quads out of the mesh.
        List<UIVertex> verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);

        ModifyVertices(verts);
        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
    }
    public void ModifyVertices(List<UIVertex> verts)
    {
        if (!IsActive())
            return;
        Text text = GetComponent<Text>();
        if (text == null)
        {
            Debug.LogWarning("LetterSpacing: Missing Text component");
            return;
        }
        string[] lines = text.text.Split('\n');
        Vector3 pos;
        // Spacing is a percentage of the font size: spacing 10 at font size 20 gives 2 units
        // between neighbouring characters.
        float letterOffset = (spacing * text.fontSize / 100.0f);
        // 0, 0.5 or 1 for left, centre or right anchors; it scales how far each line is shifted
        // back.
        float alignmentFactor = 0;
        int glyphIdx = 0;
        switch (text.alignment)
        {
            case TextAnchor.UpperLeft:
            case TextAnchor.MiddleLeft:
            case TextAnchor.LowerLeft:
                alignmentFactor = 0f;
                break;

            case TextAnchor.UpperCenter:
            case TextAnchor.MiddleCenter:
            case TextAnchor.LowerCenter:
                alignmentFactor = 0.5f;
                break;

            case TextAnchor.UpperRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.LowerRight:
                alignmentFactor = 1f;
                break;
        }

        for (int lineIdx = 0; lineIdx < lines.Length; lineIdx++)
        {
            string line_text = lines[lineIdx];
            // The shift back keeps the line anchored: a centred 5-character line with letterOffset
            // 2 gets (5-1) * 2 * 0.5 = 4, so its characters move by -4, -2, 0, 2 and 4, and the
            // middle stays put.
            float lineOffset = (line_text.Length - 1) * letterOffset * alignmentFactor;

            for (int characterIdx = 0; characterIdx < line_text.Length; characterIdx++)
            {
                int index0 = glyphIdx * 6;    //初始UIVERTEX的索引
                int index1 = glyphIdx * 6 + 1;
                int index2 = glyphIdx * 6 + 2;
                int index3 = glyphIdx * 6 + 3;
                int index4 = glyphIdx * 6 + 4;
                int index5 = glyphIdx * 6 + 5;
                // Stops when the stream has fewer quads than the characters counted so far,
                // leaving the remaining vertices unmoved.
                if ( index5 > verts.Count - 1 ) { return; }

                UIVertex vt0 = verts[index0]; //取到初始UIVERTEx
                UIVertex vt1 = verts[index1];
                UIVertex vt2 = verts[index2];
                UIVertex vt3 = verts[index3];
                UIVertex vt4 = verts[index4];
                UIVertex vt5 = verts[index5];

                pos = Vector3.right * (letterOffset * characterIdx - lineOffset);//计算出偏移量
                vt0.position += pos;    //修改位置
                vt1.position += pos;
                vt2.position += pos;
                vt3.position += pos;
                vt4.position += pos;
                vt5.position += pos;

                verts[index0] = vt0;    //将修改好的UIVERTEX赋值回去
                verts[index1] = vt1;
                verts[index2] = vt2;
                verts[index3] = vt3;
                verts[index4] = vt4;
                verts[index5] = vt5;

                glyphIdx ++;
            }
            // Counts the newline character that Split removed as one quad in the stream.
            glyphIdx ++;
        }
    }
}
