/*
 * Like the loading transition, but with the bar under background/ProgressBar filled in two stages.
 * Load progress is scaled to at most 60, and LoadTables only yields once. The bar then fills to
 * 100 before activation is allowed.
 */
using UnityEngine;
using System.Collections;
using LuaInterface;

public class SceneTransitionNoFade : SceneTransition 
{
    private GameObject m_kProgressBar;
    private bool m_bResLoadFinished = false;
    private ResourceManager mResMgr;
    private int mToProgress = 0;
    private int mDisplayProgress = 0;

    private int m_iStepVal1 = 60;
    private int m_iStepVal2 = 90;

    void Start()
    {
        Transform pTrans = transform.Find("background/ProgressBar");
        if (null != pTrans)
        {
            m_kProgressBar = pTrans.gameObject;
        }

        StartCoroutine(DoTransition());
        mResMgr = AppFacade.Instance.GetManager<ResourceManager>();
    }

    protected IEnumerator DoProgress()
    {
        while (null == m_kProgressBar || null == m_kAsync)
        {
            yield return null;
        }
        m_kAsync.allowSceneActivation = false;

        while (m_kAsync.progress < 0.9f)
        {
            // For example, progress 0.5 gives 30; since the loop ends at 0.9, the value stays at
            // or below 53.
            mToProgress = (int)(m_kAsync.progress * m_iStepVal1);
            while (mDisplayProgress < mToProgress)
            {
                ++mDisplayProgress;
                UIHelper.SetProgressValue(m_kProgressBar, mDisplayProgress / 100f);
                yield return null;
            }
            yield return null;
        }

        IEnumerator it = LoadTables();
        while (it.MoveNext())
        {
            yield return it.Current;
        }

        // The rest of the bar climbs one step per frame from the scaled value up to 100.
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
        yield return null;
    }
    
    /// <summary>
    /// Progress starts only in the hold phase; every phase ends immediately.
    /// </summary>
    protected override bool Process ( float elapsedTime )
    {
        if (m_kState == TransitionState.Hold)
        {
            StartCoroutine(DoProgress()); 
            return false;
        }

        return false;
    }
}
