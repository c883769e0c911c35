// Stand-in for Unity's renderer and immediate-mode GUI: nothing is drawn; GL lines and GUILayout
// labels of the current frame are recorded so a run can read them. Camera projects plainly.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>The camera on the object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindWithTag("MainCamera");
                return null == go ? null : go.GetComponent<Camera>();
            }
        }

        /// <summary>Plainly the offset from the camera, its depth as z.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return position - transform.position; }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position + transform.position; }
    }

    public static class GL
    {
        public const int LINES = 1;

        public struct Line
        {
            public Vector3 from, to;
            public Color color;
        }

        /// <summary>Stand-in only: the lines drawn in the current frame.</summary>
        public static readonly List<Line> FrameLines = new List<Line>();
        private static readonly List<Vector3> s_Vertices = new List<Vector3>();
        private static int s_Mode;
        private static Color s_Color = UnityEngine.Color.white;

        public static void Begin(int mode) { s_Mode = mode; s_Vertices.Clear(); }
        public static void Color(Color c) { s_Color = c; }
        public static void Vertex(Vector3 v) { s_Vertices.Add(v); }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void End()
        {
            for (int i = 0; s_Mode == LINES && i + 1 < s_Vertices.Count; i += 2)
            {
                FrameLines.Add(new Line { from = s_Vertices[i], to = s_Vertices[i + 1], color = s_Color });
            }
            s_Vertices.Clear();
        }
    }

    public class GUIStyle
    {
        public int fontSize;
        public bool richText;
    }

    public static class GUILayout
    {
        /// <summary>Stand-in only: the labels shown in the current frame.</summary>
        public static readonly List<string> FrameLabels = new List<string>();

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void Label(string text, GUIStyle style) { FrameLabels.Add(text); }
    }
}
