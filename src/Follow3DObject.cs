/*
 * Each frame, keeps this object over a 3D target. The target position plus an offset is projected
 * to screen space through the main camera, then back into world space through the camera tagged
 * UICamera.
 */
using UnityEngine;

public class Follow3DObject : MonoBehaviour
{
    [SerializeField]
    private Transform m_Target;
    [SerializeField]
    private Vector3 m_Offset = new Vector3(0, 1, 0);
    private Vector3 m_ScreenPos;

    private Camera m_Camera;

    public Transform Target
    {
        get
        {
            return m_Target;
        }
        set
        {
            m_Target = value;
        }
    }

    void Awake()
    {
        // This throws during Awake if no object carries the UICamera tag.
        m_Camera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();
    }

    void Update()
    {
        // Skips the frame while the target or either camera is missing.
        if (null == m_Target || null == Camera.main || null == m_Camera)
        {
            return ;
        }
        
        // The screen point's z is the depth from the main camera, and ScreenToWorldPoint reuses it
        // as the distance in front of the UI camera.
        m_ScreenPos = Camera.main.WorldToScreenPoint(m_Target.position + m_Offset);
        transform.position = m_Camera.ScreenToWorldPoint(m_ScreenPos);
    }
}
