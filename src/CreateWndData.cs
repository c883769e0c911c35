/*
 * Describes one window or HUD object to create and builds it from a per-instance prefab cache.
 * CreateObject and CreateObjectAsync split PrefabName into a folder and a file name, load every
 * asset in that folder through ResourceManager into mPrefabs, then call GetPrefab, which clones
 * the named prefab under Parent while keeping its RectTransform layout. Process then hands the
 * result to the C# callback and the Lua function, whichever are set. Visible, Effect and Type are
 * only stored here.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// 创建窗体传递参数
/// </summary>
public class CreateWndData
{
    public delegate void CallbackDelegate(object kObj);

    /// <summary>
    /// Used as the name of each cloned object when WndName is never set.
    /// </summary>
    private string mWndName = "unknonw";
    private WindowType mWndType;
    private GameObject mParent;
    private string mPrefabName;
    private bool mVisible = true;
    private WindowEffect mEffect;
    private CallbackDelegate mCallback;
    private object mLuaFunction;
    private bool mAsync;

    /// <summary>
    /// Keyed by asset name; the first asset loaded under a name wins, and assets that aren't
    /// GameObjects are stored as null values.
    /// </summary>
    private Dictionary<string, GameObject> mPrefabs = new Dictionary<string, GameObject>();

    public CreateWndData()
    {
        
    }

    public void Process(GameObject kObj)
    {
        // Both handlers run when both are set, the C# one first; kObj may be null when creation
        // found no prefab.
        if (mCallback != null)
        {
            mCallback(kObj);
        }

        if (mLuaFunction != null && mLuaFunction is LuaInterface.LuaFunction)
        {
            LuaInterface.LuaFunction func = mLuaFunction as LuaInterface.LuaFunction;
            func.Call(kObj);
        }
    }

    public GameObject GetPrefab(string strPrefab)
    {
        // An empty cache logs an error and returns null, while a name absent from a filled cache
        // returns null without logging.
        if (mPrefabs.Count == 0)
        {
            AppFacade.Instance.LogMgr.LogError("Prefabs is null");
            return null;
        }

        GameObject obj = null;
        mPrefabs.TryGetValue(strPrefab, out obj);
        if (null == obj)
        {
            return null;
        }

        obj = GameObject.Instantiate(obj);

        obj.transform.name = mWndName;
        RectTransform rect = obj.GetComponent<RectTransform>();
       
        // Layout values are read before SetParent and written back after it, so the clone keeps
        // the prefab's own position, anchors and offsets instead of ones adjusted for the new
        // parent. The prefab root needs a RectTransform and Parent must be set.
        Vector3 pos = rect.localPosition;
        Quaternion qua = rect.localRotation;
        Vector3 scale = rect.localScale;
        Vector2 an = rect.anchoredPosition;
        Vector3 annp = rect.anchoredPosition3D;
        Vector2 maxp = rect.offsetMax;
        Vector2 minp = rect.offsetMin;

		rect.SetParent(mParent.transform);
        rect.localPosition = pos;
        rect.localRotation = qua;
        rect.localScale = scale;
        rect.anchoredPosition = an;
        rect.anchoredPosition3D = annp;
        rect.offsetMin = minp;
        rect.offsetMax = maxp;

		return obj;
    }

    public GameObject CreateObject()
    {
        // The prefix makes PrefabName relative to a Prefabs folder; PathUtils splits the result
        // into the folder passed to LoadAllPrefabs and the file name used as the cache key.
        string strTotalPath = "Prefabs/" + mPrefabName;
        string strPath = string.Empty;
        string strFile = string.Empty;
        PathUtils.GetPathAndFile(strTotalPath, ref strPath, ref strFile, false);
        LoadAllPrefabs(strPath);
        return GetPrefab(strFile);
    }

    public IEnumerator CreateObjectAsync(System.Action<GameObject> kAction)
    {
        string strTotalPath = "Prefabs/" + mPrefabName;
        string strPath = string.Empty;
        string strFileName = string.Empty;
        PathUtils.GetPathAndFile(strTotalPath, ref strPath, ref strFileName, false);
        yield return LoadAllPrefabsAsync(strPath);
        GameObject obj = GetPrefab(strFileName);

        if (kAction != null)
        {
            kAction(obj);
        }

        yield return null;
    }

    protected IEnumerator LoadAllPrefabsAsync(string strPath)
    {
        List<Object> lst = null;
        bool findAssetFlag = false;
        // The loader reports through a callback; the first element of its array is read as the
        // list of loaded objects, and the flag below is polled once per frame until the callback
        // has run.
        AppFacade.Instance.GetManager<ResourceManager>().LoadAllAsync(strPath, (x) => 
        {
            if (null != x && x.Length >= 1)
            {
                lst = x[0] as List<Object>;
            }

            findAssetFlag = true;
        });

        while (false == findAssetFlag)
        {
            yield return null;
        }

        foreach (var each in lst)
        {
            if (null == each || mPrefabs.ContainsKey(each.name))
            {
                continue;
            }
            mPrefabs.Add(each.name, each as GameObject);
        }

        yield return null;
    }

    public void LoadAllPrefabs(string strPath)
    {
        Object[] objs = AppFacade.Instance.GetManager<ResourceManager>().LoadAll(strPath);

        // Same filtering as the async path: null entries and names already cached are skipped, so
        // loading one folder again adds nothing new.
        for (int i = 0; i < objs.Length; ++i)
        {
            if (null == objs[i] || mPrefabs.ContainsKey(objs[i].name))
            {
                continue;
            }
            mPrefabs.Add(objs[i].name, objs[i] as GameObject);
        }
    }

    public GameObject Parent
    {
        set
        {
            mParent = value;
        }
        get
        {
            return mParent;
        }
    }

    public string PrefabName
    {
        set
        {
            mPrefabName = value;
        }
        get
        {
            return mPrefabName;
        }
    }

    public Dictionary<string, GameObject> Prefabs
    {
        get
        {
            return mPrefabs;
        }
        // Replacing the dictionary changes what GetPrefab searches; AppView's GetWindowPrefab case
        // finds only prefabs already held here.
        set
        {
            mPrefabs = value;
        }
    }

    public string WndName
    {
        get
        {
            return mWndName;
        }
        set
        {
            mWndName = value;
        }
    }

    public WindowEffect Effect
    {
        set
        {
            mEffect = value;
        }
        get
        {
            return mEffect;
        }
    }

    public CallbackDelegate Callback
    {
        get
        {
            return mCallback;
        }
        set
        {
            mCallback = value;
        }
    }

    public object LuaCallback
    {
        // Kept as object; Process calls it only when it is a LuaInterface.LuaFunction.
        set
        {
            mLuaFunction = value;
        }
        get
        {
            return mLuaFunction;
        }
    }

    public bool Visible
    {
        get
        {
            return mVisible;
        }
        set
        {
            mVisible = value;
        }
    }

    public WindowType Type
    {
        get
        {
            return mWndType;
        }
        set
        {
            mWndType = value;
        }
    }

    public bool Async
    {
        get
        {
            return mAsync;
        }
        set
        {
            mAsync = value;
        }
    }
}
