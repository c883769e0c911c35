/*
 * Connect must run first, since Close and SendMessage do nothing while m_kSocket is null. The
 * socket's event handlers only append strings to one of two lists under that list's lock. Update
 * runs on the main thread and drains both lists into AppFacade's LogManager, logs before errors,
 * so socket output appears at most a frame late.
 */
using System.Collections.Generic;
using UnityEngine;
using WebSocketSharp;

/// <summary>
/// One WebSocket connection. What arrives, errors and the close come on the socket's thread; they
/// are queued there and written to the log in Update.
/// </summary>
public class WebSocketHandler : MonoBehaviour
{
    private WebSocket m_kSocket;
    private List<string> m_kLogs = new List<string>();
    private List<string> m_kErrors = new List<string>();

    public void Connect(string strAddr)
    {
        m_kSocket = new WebSocket(strAddr);
        m_kSocket.OnMessage += (sender, e) => Queue(m_kLogs, "WebSocket message: " + e.Data);
        m_kSocket.OnError += (sender, e) => Queue(m_kErrors, "WebSocket error: " + e.Message);
        m_kSocket.OnClose += (sender, e) => Queue(m_kLogs, "WebSocket closed: " + e.Code + " " + e.Reason);
        m_kSocket.Connect();
    }

    public void Close(CloseStatusCode kCode)
    {
        if (null != m_kSocket)
        {
            m_kSocket.Close(kCode);
        }
    }

    public void SendMessage(string strMsg)
    {
        // A message sent while the socket is not Open is dropped without error and is not queued
        // for later.
        if (null != m_kSocket && m_kSocket.ReadyState == WebSocketState.Open)
        {
            m_kSocket.Send(strMsg);
        }
    }

    void Queue(List<string> kList, string strMsg)
    {
        lock (kList)
        {
            kList.Add(strMsg);
        }
    }

    void Update()
    {
        LogManager kLog = AppFacade.Instance.LogMgr;
        // With no LogManager yet, both queues are left as they are, so their entries are written
        // on a later frame once one exists.
        if (null == kLog)
        {
            return;
        }
        lock (m_kLogs)
        {
            // The lock is held through both the drain and the Clear, so Queue on the socket thread
            // blocks until then and no entry added in between is cleared unwritten.
            m_kLogs.ForEach(kLog.Log);
            m_kLogs.Clear();
        }
        lock (m_kErrors)
        {
            m_kErrors.ForEach(kLog.LogError);
            m_kErrors.Clear();
        }
    }

    void OnDestroy()
    {
        // Only an open socket is closed here; one that is still connecting is left as it is.
        if (null != m_kSocket && m_kSocket.ReadyState == WebSocketState.Open)
        {
            m_kSocket.Close();
        }
    }
}
