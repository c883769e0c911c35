/*
 * At Start, instantiates a cube prefab and a sphere prefab through the resource manager, places
 * them two units left and right of the origin, and strips the "(Clone)" suffix that Unity adds to
 * copies.
 */
using UnityEngine;

public class SceneMgr : Manager
{
    private GameObject m_kCubeObj;

    private GameObject m_kSphereObj;

    public SceneMgr() { }

    void Start()
    {
        LoadCfg();
    }

    private void LoadCfg()
    {
        // Passing true makes Load return a clone rather than the cached prefab.
        m_kCubeObj = AppFacade.Instance.ResMgr.Load("Prefabs/Scene/Building/Cube", true) as GameObject;
        m_kCubeObj.transform.position = new Vector3(-2, 0, 0);
        string strName = m_kCubeObj.transform.name;
        m_kCubeObj.transform.name = strName.Replace("(Clone)", string.Empty);

        m_kSphereObj = AppFacade.Instance.ResMgr.Load("Prefabs/Scene/Building/Sphere", true) as GameObject;
        m_kSphereObj.transform.position = new Vector3(2, 0, 0);
        strName = m_kSphereObj.transform.name;
        m_kSphereObj.transform.name = strName.Replace("(Clone)", string.Empty);
    }
}
