/*
 * Gives the application one shared facade that starts the app and hands out its managers. Instance
 * creates the object on first read. StartUp creates the AppCmds handler, passes the StartUp name
 * to SendCommand, then removes StartUp from that handler's registered names. The manager
 * properties look each manager up through GetManager on first use and keep the result in a field
 * for later reads.
 */
using UnityEngine;

public class AppFacade : Facade
{
    private static AppFacade    m_kInstance = null;
    private AppCmds             m_kAppCmds;
    private LuaManager          m_LuaMgr;
    private LogManager          m_LogMgr;
    private ResourceManager     m_ResMgr;
    private NetworkManager      m_NetworkMgr;
    private AssetBundleManager  m_ABMgr;
    private Localization        m_Localization;

    public AppFacade()
        : base()
    {
    }

    public static AppFacade Instance
    {
        get
        {
            // The check and the creation are not locked, so two threads reading Instance for the
            // first time could each build an object.
            if (m_kInstance == null)
            {
                m_kInstance = new AppFacade();
            }

            return m_kInstance;
        }
    }

    protected override void InitFramework()
    {
        base.InitFramework();
    }

    public void StartUp()
    {
        // AppCmds must exist before SendCommand so its constructor has already registered StartUp
        // with the Controller.
        if (m_kAppCmds == null)
        {
            m_kAppCmds = new AppCmds();
        }

        SendCommand("StartUp", null);

        // Removing StartUp afterwards means a later StartUp call no longer matches AppCmds in the
        // Controller, so managers and components aren't added a second time.
        if(m_kAppCmds != null)
        {
            m_kAppCmds.RemoveCommand("StartUp");
        }
    }

    public LogManager LogMgr
    {
        get
        {
            // A null lookup result isn't cached, so the lookup repeats on each read until the
            // manager has been added.
            if (null == m_LogMgr)
            {
                m_LogMgr = GetManager<LogManager>();
            }
            return m_LogMgr;
        }
    }

    public ResourceManager ResMgr
    {
        get
        {
            if (null == m_ResMgr)
            {
                m_ResMgr = GetManager<ResourceManager>();
            }
            return m_ResMgr;
        }
    }

    public AssetBundleManager ABMgr
    {
        get
        {
            if (null == m_ABMgr)
            {
                m_ABMgr = GetManager<AssetBundleManager>();
            }
            return m_ABMgr;
        }
    }

    public NetworkManager NetworkMgr
    {
        get
        {
            if (null == m_NetworkMgr)
            {
                m_NetworkMgr = GetManager<NetworkManager>();
            }
            return m_NetworkMgr;
        }
    }

    public LuaManager LuaMgr
    {
        get
        {
            if (null == m_LuaMgr)
            {
                m_LuaMgr = GetManager<LuaManager>();
            }
            return m_LuaMgr;
        }
    }

    public Localization Localization
    {
        get
        {
            if (null == m_Localization)
            {
                m_Localization = GetManager<Localization>();
            }
            return m_Localization;
        }
    }
}
