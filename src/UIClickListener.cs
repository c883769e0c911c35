/*
 * Turns the EventSystem's pointer down, up, exit and click callbacks into C# events, each raised
 * with this component's GameObject so that one handler can serve several objects.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIClickListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
{
    #region Delegate

    public delegate void UIEventProxy(GameObject gb);

    #endregion
    #region Event
    //事件
    public event UIEventProxy OnClickDown;
    public event UIEventProxy OnClickExit;
    public event UIEventProxy OnClickUp;
    public event UIEventProxy OnClick;
    #endregion

    public void OnPointerUp(PointerEventData eventData)
    {
        // A handler runs only if something has subscribed; with no subscribers the callback does
        // nothing.
        if (OnClickUp != null)
        {
            OnClickUp(gameObject);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (OnClickExit != null)
        {
            OnClickExit(gameObject);
        }
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnClickDown != null)
        {
            OnClickDown(gameObject);
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick != null)
        {
            OnClick(gameObject);
        }
    }

    
}
