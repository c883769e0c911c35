/*
 * A Dropdown whose click opens its option list by calling Show directly, and then raises an
 * optional onClick callback. The callback receives this dropdown's GameObject and the pointer
 * event, so outside code can react to the click without subclassing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class CustomDropdown : Dropdown {

    public delegate void VoidDelegate(GameObject go, BaseEventData kEvtData);

    public VoidDelegate onClick;

    protected CustomDropdown()
    {
    }

    private static T GetOrAddComponent<T>(GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (!component)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        Show();

        // With no handler assigned, the click just opens the list.
        if (null != onClick)
        {
            onClick(gameObject, eventData);
        }
    }
}
