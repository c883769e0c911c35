using UnityEngine;
using LuaInterface;

/// <summary>
/// Starts the game's Lua: reads files through LuaLoader from the framework's Lua folder, registers
/// the wrapped classes, runs Main.lua and calls its Main.
/// </summary>
public class LuaManager : Manager
{
    private LuaState m_kLuaState;
    private LuaLoader m_kLoader;

    void Awake()
    {
        // LuaLoader installs itself as LuaFileUtils.Instance, which the state reads through.
        m_kLoader = new LuaLoader();
        m_kLuaState = new LuaState();
        m_kLuaState.AddSearchPath(AppConst.FrameworkRoot + "/Lua");

        DestroyWndDataWrap.Register(m_kLuaState);
        LineDrawerWrap.Register(m_kLuaState);

        m_kLuaState.DoFile("Main.lua");
        LuaFunction kMain = m_kLuaState.GetFunction("Main");
        if (null != kMain)
        {
            kMain.Call();
        }
    }

    /// <summary>
    /// The global Lua function of that name, or null.
    /// </summary>
    public LuaFunction GetFunction(string strName)
    {
        if (null == m_kLuaState)
        {
            return null;
        }
        return m_kLuaState.GetFunction(strName);
    }

    void OnDestroy()
    {
        if (null != m_kLuaState)
        {
            m_kLuaState.Dispose();
            m_kLuaState = null;
        }
    }
}
