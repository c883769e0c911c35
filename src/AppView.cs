/*
 * Places UI windows and HUD objects under fixed anchors and destroys them on request, driven by
 * messages. Awake registers six message names with the Controller, then Init finds the tagged
 * UIRoot object and its UIAttach and HUDAttach children, keeping them in fields that OnMessage
 * uses as default or forced parents. Creation is delegated to the CreateWndData in the message
 * body, done at once or through a coroutine when Async is set, and its Process method receives the
 * new object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AppView : View
{
    private GameObject        m_kUIRoot;
    private GameObject        m_kUIAttach;
    private GameObject        m_kHUDAttach;

    public AppView()
    {

    }

    void Awake()
    {
        m_kMsgList = new List<string>() {
            "RemoveUIAttach",
            "CreateWindow",
            "GetWindowPrefab",
            "DestroyWindow",
            "CreateLoadingWindow",
            "CreateHUDObj",
        };

        // Removing first clears any of these names this component already had, so registering
        // leaves each name listed once.
        RemoveMessages(this, m_kMsgList);
        RegisterMessages(this, m_kMsgList);

        Init();
    }

    public override void OnMessage(IMessage kMsg)
    {
        switch (kMsg.Name)
        {
            case "RemoveUIAttach":
                {
                    if (null != m_kUIAttach)
                    {
                        // Children are walked from the last index down; Destroy takes effect after
                        // the current update, so every child is still reached by index.
                        for (int i = m_kUIAttach.transform.childCount - 1; i >= 0; --i)
                        {
                            GameObject.Destroy(m_kUIAttach.transform.GetChild(i).gameObject);
                        }
                    }
                    if (null != m_kHUDAttach)
                    {
                        for (int i = m_kHUDAttach.transform.childCount - 1; i >= 0; --i)
                        {
                            GameObject.Destroy(m_kHUDAttach.transform.GetChild(i).gameObject);
                        }
                    }
                }
                break;
            case "CreateLoadingWindow":
                {
                    // Loading windows always go directly under UIRoot, overriding any Parent in
                    // the body, and are created at once whatever Async says.
                    if (kMsg.Body is CreateWndData)
                    {
                        CreateWndData kWndData = kMsg.Body as CreateWndData;
                        if (kWndData == null)
                        {
                            return;
                        }
                        kWndData.Parent = m_kUIRoot;
                        GameObject obj = kWndData.CreateObject();
                        kWndData.Process(obj);
                    }
                }
                break;
            case "CreateWindow":
                {
                    if (kMsg.Body is CreateWndData)
                    {
                        CreateWndData kWndData = kMsg.Body as CreateWndData;
                        if (kWndData == null)
                        {
                            return;
                        }

                        // A Parent supplied by the sender is kept; only a missing one falls back
                        // to UIAttach.
                        if (null == kWndData.Parent)
                        {
                            kWndData.Parent = m_kUIAttach;
                        }
                        // With Async set the object is built over later frames and Process runs
                        // only when loading finishes; otherwise both happen before OnMessage
                        // returns.
                        if (kWndData.Async)
                        {
                            StartCoroutine(CreateObjectAsync(kWndData));
                        }
                        else
                        {
                            GameObject obj = kWndData.CreateObject();
                            kWndData.Process(obj);
                        }
                    }
                }
                break;
            case "CreateHUDObj":
                {
                    if (kMsg.Body is CreateWndData)
                    {
                        CreateWndData kWndData = kMsg.Body as CreateWndData;
                        if (kWndData == null)
                        {
                            return;
                        }

                        // HUD objects are always parented to HUDAttach, replacing any Parent the
                        // sender set.
                        kWndData.Parent = m_kHUDAttach;
                        if (kWndData.Async)
                        {
                            StartCoroutine(CreateObjectAsync(kWndData));
                        }
                        else
                        {
                            GameObject obj = kWndData.CreateObject();
                            kWndData.Process(obj);
                        }
                    }
                }
                break;
            case "GetWindowPrefab":
                {
                    if (kMsg.Body is CreateWndData)
                    {
                        CreateWndData kWndData = kMsg.Body as CreateWndData;
                        if (kWndData == null)
                        {
                            return;
                        }

                        if (null == kWndData.Parent)
                        {
                            kWndData.Parent = m_kUIAttach;
                        }

                        // Nothing is loaded here: only prefabs already in the body's Prefabs cache
                        // can be found, and when none matches, Process is not called at all.
                        GameObject obj = kWndData.GetPrefab(kWndData.PrefabName);
                        if (null == obj)
                        {
                            return;
                        }
                        kWndData.Process(obj);
                    }
                }
                break;
            case "DestroyWindow":
                {
                    DestroyWndData kWndData = kMsg.Body as DestroyWndData;
                    // Only Object is used; WndName plays no part in destruction here.
                    if (null != kWndData.Object)
                    {
                        GameObject.Destroy(kWndData.Object);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Wraps CreateWndData.CreateObjectAsync so StartCoroutine can drive it; the lambda passes the
    /// created object, which may be null, on to Process.
    /// </summary>
    protected IEnumerator CreateObjectAsync(CreateWndData kWndData)
    {
        yield return kWndData.CreateObjectAsync((x) =>
        {
            kWndData.Process(x);
        });
    }

    void Init()
    {
        GameObject gameMgr = GameObject.FindGameObjectWithTag("Root");

        GameObject uiRoot = GameObject.FindGameObjectWithTag("UIRoot");
        // Without an object tagged UIRoot, Init stops here: all three anchor fields stay null and
        // the Root object is not kept across scene loads.
        if (null == uiRoot)
        {
            return;
        }
        m_kUIRoot = uiRoot;
        // Transform.Find with a plain name searches only the direct children of UIRoot; a missing
        // child leaves its field null.
        Transform attach = m_kUIRoot.transform.Find("UIAttach");
        if (null != attach)
        {
            m_kUIAttach = attach.gameObject;
        }
        attach = m_kUIRoot.transform.Find("HUDAttach");
        if (null != attach)
        {
            m_kHUDAttach = attach.gameObject;
        }
        // Keeps the object tagged Root across scene loads.
        DontDestroyOnLoad(gameMgr);       //防止销毁自己
    }
}
