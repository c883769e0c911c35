/*
 * Extends LuaFileUtils; its constructor stores itself in the instance field it does not declare,
 * and ReadFile only forwards to the base implementation.
 */
using UnityEngine;
using LuaInterface;

public class LuaLoader : LuaFileUtils {
    ResourceManager m_resMgr;

    public LuaLoader() {
        instance = this;
    }

    ResourceManager resMgr {
        get {
            if (m_resMgr == null) {
                m_resMgr = AppFacade.Instance.GetManager<ResourceManager>();
            }
            return m_resMgr;
        }
    }

    public override byte[] ReadFile(string fileName) {
        return base.ReadFile(fileName);
    }
}
