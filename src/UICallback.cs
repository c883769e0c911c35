/*
 * Holds a Lua function, exposed as DropCallback, that other code can set and read on this
 * GameObject.
 */
using UnityEngine;
using LuaInterface;

public class UICallback : MonoBehaviour
{
    /// <summary>
    /// 输入回调
    /// </summary>
    private LuaFunction m_DropCb;
    /// <summary>
    /// 输入回调
    /// </summary>
    public LuaFunction DropCallback
    {
        get { return m_DropCb; }
        set { m_DropCb = value; }
    }

}
