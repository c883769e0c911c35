/*
 * A SceneTransition whose Process computes a smoothstep fade amount from elapsed time. It also
 * fills a progress bar under Background/ProgressBar as the async scene load advances, holding
 * scene activation until the bar reaches 100.
 */
using UnityEngine;
using System.Collections;
using LuaInterface;

public class SceneFadeTransition : SceneTransition
{
    public float FadeInDuration = 1f;
    public float FadeOutDuration = 1f;
    
    private float m_progress = 0f;
    private GameObject m_kProgressBar = null;
    private int m_iDisplayProgress = 0;
    
	// Use this for initialization
	void Start () {
		Transform pTrans = transform.Find("Background/ProgressBar");
        if (null != pTrans)
        {
            m_kProgressBar = pTrans.gameObject;
        }

        // The two coroutines run side by side; DoProgress idles until DoTransition's load callback
        // has set m_kAsync.
        StartCoroutine(DoTransition());
        StartCoroutine(DoProgress());
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    
    protected IEnumerator DoProgress()
    {
        while (null == m_kProgressBar || null == m_kAsync)
        {
            yield return null;
        }
        int displayProgress = 0;
        int toProgress = 0;
        // While activation is off, Unity's load progress stops at 0.9, which is why the loop below
        // ends there.
        m_kAsync.allowSceneActivation = false;
        while (m_kAsync.progress < 0.9f)
        {
            // For example, progress 0.45 gives 45, and the bar then climbs one step per frame from
            // its current value up to 45.
            toProgress = (int)(m_kAsync.progress * 100);
            while (displayProgress < toProgress)
            {
                ++displayProgress;
                UIHelper.SetProgressValue(m_kProgressBar, displayProgress / 100f);
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        // Once loading has reached 0.9, the rest of the bar is filled to 100 one step per frame
        // before activation is allowed.
        toProgress = 100;
        while (displayProgress < toProgress)
        {
            ++displayProgress;
            UIHelper.SetProgressValue(m_kProgressBar, displayProgress / 100f);
            yield return new WaitForEndOfFrame();
        }
        m_kAsync.allowSceneActivation = true;

    }
    
    protected override bool Process ( float elapsedTime )
    {
        float duration = FadeOutDuration;
        float time = elapsedTime;
        
        // Fade in camera
        if (m_kState == TransitionState.In)
        {
           duration = FadeInDuration;
           // In the In state, time is reversed so the fade runs from 1 to 0. For example, with
           // FadeInDuration 1 and 0.25 seconds elapsed, t is 0.75 and smoothstep gives 0.84375.
           time = duration - time;
        }
        
        m_progress = Mathf.SmoothStep( 0,1,Mathf.Clamp(time,0,duration)/duration );
        // DoTransition keeps polling while this is true, so each phase lasts its duration.
        return elapsedTime < duration;
    }

}
