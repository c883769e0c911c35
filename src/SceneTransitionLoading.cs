/*
 * A loading-screen transition without fades. When DoTransition polls Process in the hold phase, it
 * starts DoProgress, which maps async load progress onto a progress bar under ProgressBar.
 * DoProgress then runs a Lua-driven table loader, fills the bar to 100 and allows scene
 * activation.
 */
using UnityEngine;
using System.Collections;
using LuaInterface;

public class SceneTransitionLoading : SceneTransition 
{
    GameObject m_kProgressBar;
    private bool m_bResLoadFinished = false;
    private ResourceManager mResMgr;
    private int mToProgress = 0;
    private int mDisplayProgress = 0;

    void Start()
    {
        Transform pTrans = transform.Find("ProgressBar");
        if (null != pTrans)
        {
            m_kProgressBar = pTrans.gameObject;
        }

        StartCoroutine(DoTransition());
        // This is assigned before LoadTables runs, since DoProgress only starts in the hold phase,
        // several frames later.
        mResMgr = AppFacade.Instance.GetManager<ResourceManager>();
    }
    
    protected IEnumerator DoProgress()
    {
        while (null == m_kProgressBar || null == m_kAsync)
        {
            yield return null;
        }

        // With activation off, progress stops at 0.9 and the scene waits for the bar and the
        // tables.
        m_kAsync.allowSceneActivation = false;

        while (m_kAsync.progress < 0.9f)
        {
            mToProgress = (int)(m_kAsync.progress * 100);
            while (mDisplayProgress < mToProgress)
            {
                ++mDisplayProgress;
                UIHelper.SetProgressValue(m_kProgressBar, mDisplayProgress / 100f);

                yield return null;
            }
            yield return null;
        }

        // Runs LoadTables inline, passing each of its yields to Unity so the tables load across
        // frames.
        IEnumerator it = LoadTables();
        while (it.MoveNext())
        {
            yield return it.Current;
        }

        mToProgress = 100;
        while (mDisplayProgress < mToProgress)
        {
            ++mDisplayProgress;
            UIHelper.SetProgressValue(m_kProgressBar, mDisplayProgress / 100f);

            yield return null;
        }
        m_kAsync.allowSceneActivation = true;
    }

    protected IEnumerator LoadTables()
    {
        if (null == m_onLoadTables ||
            false == m_onLoadTables is LuaFunction)
        {
            yield break;
        }

        LuaFunction kLoadTableFunc = m_onLoadTables as LuaFunction;
        // The Lua loader receives this component and must return a table of file names plus a
        // callback function; anything else skips table loading.
        object[] kObj = kLoadTableFunc.Call(this);

        if (null == kObj || kObj.Length < 2 ||
            false == kObj[0] is LuaTable ||
            false == kObj[1] is LuaFunction)
        {
            yield break;
        }

        LuaFunction kLoadTblCallback = kObj[1] as LuaFunction;
        object[] kFileList = (kObj[0] as LuaTable).ToArray();

        if (null != kFileList && kFileList.Length > 0)
        {
            for (int iFileIdx = 0; iFileIdx < kFileList.Length; iFileIdx++)
            {
                // One name may yield several text assets; each is passed to the Lua callback by
                // name and text, one per frame.
                TextAsset[] kTexts = mResMgr.LoadTables(kFileList[iFileIdx].ToString());
                for(int i = 0; i < kTexts.Length; ++i)
                {
                    if (null != kLoadTblCallback)
                    {
                        kLoadTblCallback.Call(kTexts[i].name, kTexts[i].text);
                    }

                    // Brings the displayed value up to the last load target, at most 89.
                    mDisplayProgress = mToProgress;
                    yield return null;
                }
            }
        }

        yield return null;
    }

    protected override bool Process ( float elapsedTime )
    {
        if (m_kState == TransitionState.Hold)
        {
			// DoTransition polls Process once in Hold, because false ends the loop, so DoProgress
			// is started once.
			StartCoroutine(DoProgress());
            return false;
        }

        return false;
    }
}
