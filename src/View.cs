/*
 * Base for MonoBehaviour components that receive Controller messages: subclasses fill m_kMsgList,
 * register it through these helpers and override the empty OnMessage.
 */
using UnityEngine;
using System.Collections.Generic;

public class View : MonoBehaviour, ICommand
{
    protected List<string>  m_kMsgList;

    public View()
    {
        
    }

    public virtual void OnMessage(IMessage kMsg)
    {
    }

    protected void RegisterMessages(ICommand kCmd, List<string> messages)
    {
        // A null or empty list returns without touching the Controller.
        if (null == messages || messages.Count == 0)
        {
            return;
        }
        AppFacade.Instance.Controller.RegisterCommands(kCmd, messages.ToArray());
    }

    protected void RemoveMessages(ICommand kCmd, List<string> messages)
    {
        if (null == messages || messages.Count == 0)
        {
            return;
        }
        AppFacade.Instance.Controller.RemoveCommands(kCmd, messages.ToArray());
    }
}
