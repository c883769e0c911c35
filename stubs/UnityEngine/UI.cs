// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: the components keep their values and a
// run calls the event handlers as the event system would; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData { }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;
        /// <summary>
        /// Setting the colour only stores it, and SetVerticesDirty is empty, while Unity's setter
        /// marks the graphic for a rebuild when the colour changes.
        /// </summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual void SetVerticesDirty() { }
    }

    public class Text : Graphic
    {
        [SerializeField]
        protected string m_Text = string.Empty;
        [SerializeField]
        private int m_FontSize = 14;
        [SerializeField]
        private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text { get { return m_Text; } set { m_Text = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    /// <summary>
    /// This Button has no onClick and handles no pointer events, so clicking it does nothing,
    /// unlike Unity's Button.
    /// </summary>
    public class Button : UIBehaviour { }

    public class Slider : UIBehaviour
    {
        [SerializeField]
        private float m_Value;
        /// <summary>
        /// The value is clamped to 0 to 1 with no onValueChanged event, while Unity clamps to
        /// minValue and maxValue and notifies listeners.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
    }

    public class Dropdown : UIBehaviour, IPointerClickHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }

        /// <summary>Opens the list as a child object named "Dropdown List".</summary>
        public void Show()
        {
            if (null != transform.Find("Dropdown List")) { return; }
            GameObject list = new GameObject("Dropdown List");
            list.AddComponent<RectTransform>();
            list.transform.SetParent(transform, false);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public void Clear() { m_Vertices.Clear(); m_Indices.Clear(); }

        /// <summary>Adds four corners and the two triangles of the quad.</summary>
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_Vertices.Count;
            m_Vertices.AddRange(verts);
            m_Indices.AddRange(new[] { start, start + 1, start + 2, start + 2, start + 3, start });
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            foreach (UIVertex v in verts) { m_Indices.Add(m_Vertices.Count); m_Vertices.Add(v); }
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices) { stream.Add(m_Vertices[i]); }
        }
    }
}
