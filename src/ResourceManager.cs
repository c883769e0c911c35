/*
 * Loads Unity assets by name, first from asset bundles through the shared bundle manager and then
 * from Resources as a fallback. Loading runs either synchronously or through coroutines that hand
 * the result to a callback. Loaded objects are kept in a weak-reference cache keyed by resource
 * name, so a later request reuses an object that is still alive instead of reloading it. Typed
 * helpers split a full name into folder and file and pick the expected asset type, and some fall
 * back to "Default" assets in the same folder. Scene loading first brings in the "Scenes" bundle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

public class ResourceManager : Manager
{
    /// <summary>
    /// Results arrive as params, so a single list or AsyncOperation comes in as the first element.
    /// </summary>
    public delegate void OnLoadFinishedCb(params object[] kArgs);

    /// <summary>
    /// Weak references let cached assets be collected; a dead Target counts as a miss and triggers
    /// a fresh load.
    /// </summary>
    private Dictionary<string, WeakReference> m_kWeakRefList = new Dictionary<string, WeakReference>();

    #region
    public void LoadLevelAsync(string strSceneName, OnLoadFinishedCb kCallback)
    {
        StartCoroutine(DoLoadSceneAsync(strSceneName, kCallback));
    }
    #endregion

    #region
    public void LoadAsync(string strResName, ResType kType, OnLoadFinishedCb kCallback, bool bInstantiate = false)
    {
        // Backslashes become slashes so the cache key and the bundle lookup match however the
        // caller wrote the path.
        strResName = strResName.Replace('\\', '/');

        StartCoroutine(DoLoadAsync(strResName, kType, kCallback, bInstantiate));
    }

    public void LoadAsync(string strResName, OnLoadFinishedCb kCallback, bool bInstantiate = false)
    {
        LoadAsync(strResName, ResType.ResType_GameObject, kCallback, bInstantiate);
    }

    // load all
    public void LoadAllAsync(string strPath, OnLoadFinishedCb kCallback)
    {
        strPath = strPath.Replace('\\', '/');

        StartCoroutine(DoLoadAllAsync(strPath, kCallback));
    }
    #endregion

    #region
    IEnumerator DoLoadSceneAsync(string strSceneName, OnLoadFinishedCb kCallback)
    {
        // The "Scenes" bundle is loaded through to the end before the scene load is started.
        IEnumerator iter = AppFacade.Instance.ABMgr.LoadAsync("Scenes");
        while (iter.MoveNext())
        {
            yield return iter.Current;
        }

        AsyncOperation kAsyncOp = SceneManager.LoadSceneAsync(strSceneName);

        // The callback gets the AsyncOperation right after the load starts, not after it
        // completes, so callers have to wait on it themselves.
        if (null != kCallback)
        {
            kCallback(kAsyncOp);
        }

        yield return null;
    }
    #endregion

    #region
    IEnumerator DoLoadAsync(string strResName, ResType kType, OnLoadFinishedCb kCallback, bool bInstantiate)
    {
        UnityEngine.Object kRetObj = null;
        // On a cache hit the callback runs in the same frame and no bundle is touched.
        if (m_kWeakRefList.ContainsKey(strResName) && m_kWeakRefList[strResName].Target != null)
        {
            kRetObj = m_kWeakRefList[strResName].Target as UnityEngine.Object;
            if (null != kCallback)
            {
                kCallback(DoInstantiate(kType, kRetObj, bInstantiate));
            }

            yield break;
        }

        // The lambda fills the captured kRetObj from the first matching asset in the bundle; if
        // the bundle is missing or has no match, kRetObj stays null.
        IEnumerator iter = AppFacade.Instance.ABMgr.LoadAsync(strResName, (object[] x) =>
        {
            if (x != null && x.Length >= 1)
            {
                AssetBundle kAsset = x[0] as AssetBundle;
                if (null != kAsset)
                {
                    kRetObj = GetAssetBundleAsset(kAsset, strResName, kType);
                }
            }
        });
        while (iter.MoveNext())
        {
            yield return iter.Current;
        }

        // Resources is tried only when the bundle gave nothing.
        if (null == kRetObj)
        {
            ResourceRequest kReq = Resources.LoadAsync(strResName, GetType(kType));
            yield return kReq;
            kRetObj = kReq.asset;
        }

        // Even a null result is stored, but its Target reads null, so the next request loads
        // again.
        m_kWeakRefList[strResName] = new WeakReference(kRetObj);
        if (null != kCallback)
        {
            kCallback(DoInstantiate(kType, kRetObj, bInstantiate));
        }
    }

    IEnumerator DoLoadAllAsync(string strPath, OnLoadFinishedCb kCallback)
    {
        List<UnityEngine.Object> kObjs = new List<UnityEngine.Object>();
        IEnumerator iter = AppFacade.Instance.ABMgr.LoadAllAsync(strPath, (object[] x) =>
        {
            if (x != null && x.Length >= 1)
            {
                AssetBundleRequest kReq = x[0] as AssetBundleRequest;
                if (null != kReq)
                {
                    for (int i = 0; i < kReq.allAssets.Length; ++i)
                    {
                        kObjs.Add(kReq.allAssets[i]);
                    }
                }
            }
        });
        while (iter.MoveNext())
        {
            yield return iter.Current;
        }

        // Resources.LoadAll runs only when the bundle produced nothing, and it runs synchronously
        // inside the coroutine.
        if (kObjs.Count == 0)
        {
            UnityEngine.Object[] kReses = Resources.LoadAll(strPath);
            for (int i = 0; i < kReses.Length; ++i)
            {
                kObjs.Add(kReses[i]);
            }
        }

        if (null != kCallback)
        {
            // The whole list is passed as the single callback argument.
            kCallback(kObjs);
        }
    }
    #endregion

    #region 
    public UnityEngine.Object Load(string strPath, string strFileName, ResType kType, bool bInstantiate = false)
    {
        // The plain concatenation of both parts is both the cache key and the name used for
        // lookup.
        string fullpath = strPath + strFileName;
        UnityEngine.Object retObj = null;
        if (m_kWeakRefList.ContainsKey(fullpath) && m_kWeakRefList[fullpath].Target != null)
        {
            retObj = m_kWeakRefList[fullpath].Target as UnityEngine.Object;

            if(retObj != null)
            {
                return DoInstantiate(kType, retObj, bInstantiate);
            }
        }

        AssetBundle kAssetBundle = AppFacade.Instance.ABMgr.LoadSync(fullpath);
        if (null != kAssetBundle)
        {
            // Only bundle results are cached here; an asset that comes from the Resources fallback
            // is returned uncached.
            retObj = GetAssetBundleAsset(kAssetBundle, fullpath, kType);
            m_kWeakRefList[fullpath] = new WeakReference(retObj);
            // Unload(false) drops the bundle but keeps the assets already loaded from it alive, so
            // retObj stays usable.
            kAssetBundle.Unload(false);
        }
        if (null == retObj)
        {
            retObj = Resources.Load(fullpath, GetType(kType));
        }

        return DoInstantiate(kType, retObj, bInstantiate);
    }
    #endregion

    #region load all 
    public UnityEngine.Object[] LoadAll(string strResName)
    {
        AssetBundle kAssetBundle = AppFacade.Instance.ABMgr.LoadSync(strResName);
        if (null != kAssetBundle)
        {
            // Returns every asset in the bundle; these results bypass the weak cache.
            return kAssetBundle.LoadAllAssets();
        }
        else
        {
            return Resources.LoadAll(strResName);
        }
    }
    #endregion
    
    #region 
    public UnityEngine.Object Load(string strResName, bool bInstantiate = false)
    {
        string strPath = string.Empty;
        string strFileName = string.Empty;
        PathUtils.GetPathAndFile(strResName, ref strPath, ref strFileName, true);

        // A name without a type is loaded as a GameObject.
        return Load(strPath, strFileName, ResType.ResType_GameObject, bInstantiate);
    }

    public TextAsset[] LoadTables(string strPath)
    {
        TextAsset[] kRetObj = null;

        // For example, "Item" becomes "Bundles/Tables/Item", which is used both as the bundle name
        // and as the Resources folder.
        string strTabPath = string.Format("Bundles/Tables/{0}", strPath);
        AssetBundle kAssetBundle = AppFacade.Instance.ABMgr.LoadSync(strTabPath);
        if (null != kAssetBundle)
        {
            kRetObj = kAssetBundle.LoadAllAssets<TextAsset>();
            kAssetBundle.Unload(false);
        }
        else
        {
            kRetObj = Resources.LoadAll<TextAsset>(strTabPath);
        }

        return kRetObj;
    }

    public TextAsset LoadTextAsset(string strResName)
    {
        string strPath = string.Empty;
        string strFileName = string.Empty;
        PathUtils.GetPathAndFile(strResName, ref strPath, ref strFileName, true);

        return Load(strPath, strFileName, ResType.ResType_Text) as TextAsset;
    }

    public string LoadText(string strResName)
    {
        string strPath = string.Empty;
        string strFileName = string.Empty;
        PathUtils.GetPathAndFile(strResName, ref strPath, ref strFileName, true);

        TextAsset kRetObj = Load(strPath, strFileName, ResType.ResType_Text) as TextAsset;
        if (null == kRetObj)
        {
            // Null when neither source holds a text asset under that name.
            return null;
        }

        return kRetObj.text;
    }

    public byte[] LoadLua(string strResName)
    {
        string strPath = string.Empty;
        string strFileName = string.Empty;
        PathUtils.GetPathAndFile(strResName, ref strPath, ref strFileName, true);

        TextAsset kRetObj = Load(strPath, strFileName, ResType.ResType_Text) as TextAsset;
        if (null == kRetObj)
        {
            return null;
        }

        // Lua source is returned as the raw bytes of the text asset.
        return kRetObj.bytes;
    }

    public Sprite LoadSprite(string strResName, string strDefName = "default")
    {
        string strPath = string.Empty;
        string strFileName = string.Empty;
        PathUtils.GetPathAndFile(strResName, ref strPath, ref strFileName, true);

        Sprite kRetObj = Load(strPath, strFileName, ResType.ResType_Sprite) as Sprite;
        if (null == kRetObj)
        {
            // The fallback order is the requested file, then strDefName (which defaults to
            // "default"), then "Default", all in the same folder; the result is null only if all
            // three miss.
            kRetObj = Load(strPath, strDefName, ResType.ResType_Sprite) as Sprite;

            if (null == kRetObj)
            {
                kRetObj = Load(strPath, "Default", ResType.ResType_Sprite) as Sprite;
            }
        }

        return kRetObj;
    }

    public Texture LoadTexture(string strResName)
    {
        string strPath = string.Empty;
        string strFileName = string.Empty;
        PathUtils.GetPathAndFile(strResName, ref strPath, ref strFileName, true);

        Texture kRetObj = Load(strPath, strFileName, ResType.ResType_Texture) as Texture;
        if (null == kRetObj)
        {
            kRetObj = Load(strPath, "Default", ResType.ResType_Texture) as Texture;
        }

        return kRetObj;
    }

    public Material LoadMaterial(string strResName)
    {
        string strPath = string.Empty;
        string strFileName = string.Empty;
        PathUtils.GetPathAndFile(strResName, ref strPath, ref strFileName, true);

        Material kRetObj = Load(strPath, strFileName, ResType.ResType_Material) as Material;
        if (null == kRetObj)
        {
            kRetObj = Load(strPath, "Default", ResType.ResType_Material) as Material;
        }

        return kRetObj;
    }

    System.Type GetType(ResType kResType)
    {
        System.Type kRetType = null;

        // A type not listed leaves null, which is passed on as the type filter to the loads.
        switch (kResType)
        {
            case ResType.ResType_Text:kRetType = typeof(TextAsset);break;
            case ResType.ResType_Audio:kRetType = typeof(AudioClip);break;
            case ResType.ResType_Texture:kRetType = typeof(Texture);break;
            case ResType.ResType_Animation:kRetType = typeof(AnimationClip);break;
            case ResType.ResType_Material:kRetType = typeof(Material);break;
            case ResType.ResType_Sprite:kRetType = typeof(Sprite);break;
            case ResType.ResType_UI:kRetType = typeof(GameObject);break;
            case ResType.ResType_GameObject:kRetType = typeof(GameObject);break;
            case ResType.ResType_Atlas:kRetType = typeof(GameObject);break;
        }

        return kRetType;
    }

    UnityEngine.Object DoInstantiate(ResType kType, UnityEngine.Object kObj, bool bInstantiate)
    {
        if(null == kObj)
        {
            return null;
        }

        // These asset types are returned as they are even when bInstantiate is set; other types
        // are cloned only on request.
        if (kType == ResType.ResType_Text || 
            kType == ResType.ResType_Audio ||
            kType == ResType.ResType_Atlas ||
            kType == ResType.ResType_Texture ||
            kType == ResType.ResType_Sprite)
        {
            return kObj;
        }

        if (bInstantiate)
        {
            return UnityEngine.Object.Instantiate(kObj);
        }

        return kObj;
    }

    UnityEngine.Object GetAssetBundleAsset(AssetBundle kAssetBundle, string strName, ResType kType)
    {
        if (null == kAssetBundle)
        {
            return null;
        }

        // Unity reports bundle asset names as lower-case full paths, so the name is lowered and
        // matched as a substring. For example, "Prefabs/Cube" matches
        // "assets/bundles/prefabs/cube.prefab", and the first name in the list that contains it
        // wins.
        strName = strName.ToLower();

        string[] kAssetNames = kAssetBundle.GetAllAssetNames();
        for(int i = 0; i < kAssetNames.Length; ++i)
        {
            if(kAssetNames[i].Contains(strName))
            {
                return kAssetBundle.LoadAsset(kAssetNames[i], GetType(kType));
            }
        }

        return null;
    }
    #endregion

    #region
    public AsyncOperation LoadLevel(string strSceneName)
    {
        // The "Scenes" bundle is loaded before LoadScene, which loads synchronously; the method
        // always returns null.
        AppFacade.Instance.ABMgr.LoadSync("Scenes");
        SceneManager.LoadScene(strSceneName);

        return null;
    }
    #endregion
}
