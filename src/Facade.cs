using UnityEngine;

/// <summary>
/// Holds the controller and the manager components. Managers live on an object the facade owns and
/// keeps across scene loads, so they can be added even when there is no Root.
/// </summary>
public class Facade
{
    protected IController m_kController;
    private GameObject m_kManagerObj;

    public Facade()
    {
        InitFramework();
    }

    protected virtual void InitFramework()
    {
        if (null == m_kController)
        {
            m_kController = new Controller();
        }
    }

    public IController Controller
    {
        get
        {
            return m_kController;
        }
    }

    public void SendCommand(string strName, object kBody = null)
    {
        m_kController.ExecuteCommand(new Message(strName, kBody));
    }

    public T AddManager<T>() where T : Component
    {
        if (null == m_kManagerObj)
        {
            m_kManagerObj = new GameObject("GameManager");
            GameObject.DontDestroyOnLoad(m_kManagerObj);
        }

        T kMgr = m_kManagerObj.GetComponent<T>();
        if (null == kMgr)
        {
            kMgr = m_kManagerObj.AddComponent<T>();
        }
        return kMgr;
    }

    public T GetManager<T>() where T : Component
    {
        if (null == m_kManagerObj)
        {
            return null;
        }
        return m_kManagerObj.GetComponent<T>();
    }

    public void RemoveManager<T>() where T : Component
    {
        T kMgr = GetManager<T>();
        if (null != kMgr)
        {
            Object.Destroy(kMgr);
        }
    }

    /// <summary>
    /// The object tagged "Root", which carries GameMain; null when there is none.
    /// </summary>
    public GameObject AppGameMgr
    {
        get
        {
            return GameObject.FindGameObjectWithTag("Root");
        }
    }
}
