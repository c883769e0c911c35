/*
 * A Manager component that shows the last message given to ScreenLog as red rich text in the
 * top-left of the screen. Each frame it also copies its m_Enable flag into LogManager.LogEnable
 * whenever a LogManager is registered. ScreenEnable hides only the on-screen text and leaves the
 * LogManager setting alone.
 */
using UnityEngine;

public class LogBehaviour : Manager
{
    [SerializeField]
    private bool m_ScreenEnable = true;
    [SerializeField]
    private bool m_Enable = true;

    public bool ScreenEnable
    {
        get
        {
            return m_ScreenEnable;
        }
        set
        {
            m_ScreenEnable = value;
        }
    }

    private string m_strScreenMsg = string.Empty;
    private GUIStyle m_kGUIStyle = new GUIStyle();

    void Awake()
    {
        // Style setup runs once; richText is what makes the color tag in OnGUI render as red
        // rather than as literal text.
        m_kGUIStyle.fontSize = 20;
        m_kGUIStyle.richText = true;
    }

    void OnGUI()
    {
        if ( !m_ScreenEnable )
            return; 
        GUILayout.BeginArea(new Rect(10,10,Screen.width,Screen.height-10));
        GUILayout.BeginVertical();
        GUILayout.Label(string.Format("<color=red>{0}</color>",m_strScreenMsg), m_kGUIStyle);
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    void Update()
    {
        // Until a LogManager exists, the flag is not pushed.
        if ( null == AppFacade.Instance.GetManager<LogManager>() )
        {
            return ;
        }

        AppFacade.Instance.GetManager<LogManager>().LogEnable = m_Enable;
    }

    public void ClearScreenLog()
    {
        m_strScreenMsg = string.Empty;
    }

    public void ScreenLog( string strMsg )
    {
        // Each call replaces the previous text, so only the latest message is shown.
        m_strScreenMsg = strMsg;
    }
}
