/*
 * Routes four application message names to startup, hot-update and scene-manager actions. The
 * constructor registers the names in m_kMsgList with AppFacade.Instance.Controller, whose
 * ExecuteCommand hands matching messages to OnMessage, and Dispose removes them again. OnStartup
 * adds the core managers to the facade and, when AppGameMgr exists, makes sure it carries a
 * Patching component before adding LuaManager and attaching AppView. OnHotUpdate does its work
 * only once that Patching component is present.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppCmds : ICommand
{
    protected List<string>              m_kMsgList;

    public AppCmds()
    {
        m_kMsgList = new List<string>() {
            "HotUpdate",
            "StartUp",
            "EnterModelScene",
            "LeaveModelScene"
        };

        // Registration happens as soon as the object is built; Controller.RegisterCommands merges
        // the names into any list this command already has and skips duplicates.
        AppFacade.Instance.Controller.RegisterCommands(this, m_kMsgList.ToArray());
    }

    public void Dispose()
    {
        // Controller.RemoveCommands only drops the names, so the command stays a key in the map
        // with an emptied list and simply matches no message.
        AppFacade.Instance.Controller.RemoveCommands(this, m_kMsgList.ToArray());
    }

    public void RemoveCommand(string strCmdName)
    {
        AppFacade.Instance.Controller.RemoveCommands(this, new string[] { strCmdName });
    }

    public void RegisterCommand(string strCmdName)
    {
        AppFacade.Instance.Controller.RegisterCommands(this, new string[] { strCmdName });
    }

    public virtual void OnMessage(IMessage kMsg)
    {
        switch (kMsg.Name)
        {
            case "StartUp":
                {
                    OnStartup();
                }
                break;
            case "EnterModelScene":
                OnEnterModelScene();
                break;
            case "LeaveModelScene":
                OnLeaveModelScene();
                break;
            case "HotUpdate":
                {
                    OnHotUpdate();
                }
                break;
            default:
                break;
        }
    }

    protected void OnStartup()
    {
        // The managers are added in this order, before AppGameMgr is checked, so they exist even
        // when the method returns early below.
        AppFacade.Instance.AddManager<LogManager>();
        AppFacade.Instance.AddManager<AssetBundleManager>();
        AppFacade.Instance.AddManager<ResourceManager>();
        AppFacade.Instance.AddManager<DataManager>();
        AppFacade.Instance.AddManager<Localization>();
        AppFacade.Instance.AddManager<NetworkManager>();

        GameObject gameMgr = AppFacade.Instance.AppGameMgr;
        if (null == gameMgr)
        {
            return;
        }

        Patching patching = gameMgr.GetComponent<Patching>();
        if (null == patching)
        {
            patching = gameMgr.AddComponent<Patching>();
        }
        
        if (null != patching)
        {
            // AppView is attached only here; on an active object, adding it runs its Awake at
            // once, which registers the window messages with the Controller.
            AppFacade.Instance.AddManager<LuaManager>();

            gameMgr.AddComponent<AppView>();
        }
    }

    /// <summary>
    /// Starts the patching on AppGameMgr; does nothing without it.
    /// </summary>
    protected void OnHotUpdate()
    {
        GameObject gameMgr = AppFacade.Instance.AppGameMgr;
        if (null == gameMgr)
        {
            return;
        }

        Patching patching = gameMgr.GetComponent<Patching>();
        if (null != patching)
        {
            patching.StartPatching(null);
        }
    }

    protected void OnEnterModelScene()
    {
        AppFacade.Instance.AddManager<SceneMgr>();
    }

    protected void OnLeaveModelScene()
    {
        AppFacade.Instance.RemoveManager<SceneMgr>();
    }
}
