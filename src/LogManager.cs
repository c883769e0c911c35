/*
 * Passes messages to Unity's Debug.Log and Debug.LogError behind one switch that starts on; once
 * LogEnable is false, Log and LogError both drop their message, so errors are silenced along with
 * ordinary lines.
 */
using UnityEngine;

/// <summary>
/// Writes the game's log to Debug; LogEnable silences it.
/// </summary>
public class LogManager : Manager
{
    private bool m_bLogEnable = true;

    public bool LogEnable
    {
        get
        {
            return m_bLogEnable;
        }
        set
        {
            m_bLogEnable = value;
        }
    }

    public void Log(string strMsg)
    {
        if (m_bLogEnable)
        {
            Debug.Log(strMsg);
        }
    }

    public void LogError(string strMsg)
    {
        if (m_bLogEnable)
        {
            Debug.LogError(strMsg);
        }
    }
}
