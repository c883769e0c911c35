/*
 * Base class for loading screens. DoTransition runs an out phase, keeps this object alive across
 * the scene change, starts the level load, enters the in phase, then destroys itself. Lua
 * callbacks stored by Transition run at the in-prepare and finish steps. Subclasses supply
 * Process, which is polled with accumulated time and returns whether its phase continues; some
 * also drive a progress bar that holds allowSceneActivation false until it is full. Transition
 * creates the loading window through a command, and that window's callback copies the scene name
 * and callbacks onto its SceneTransition component.
 */
using UnityEngine;
using System.Collections;
using LuaInterface;

public abstract class SceneTransition : MonoBehaviour 
{
    protected enum TransitionState
    {
        In,
        Out,
        Hold,
        ResourceLoad
    };
    
    /// <summary>
    /// The state that Process and Prepare read to know which phase is running.
    /// </summary>
    protected TransitionState m_kState = TransitionState.Out;
    /// <summary>
    /// Filled in by the LoadLevelAsync callback; subclasses poll it to start their progress bars.
    /// </summary>
    protected AsyncOperation m_kAsync = null;
    public bool LoadAsync = true;
    
    [SerializeField]
    private static string m_strRootPath = "Prefabs/UI/";

    protected string m_strSceneName;
    protected string m_strWndName;
    
    protected object m_onInPrepare = null;
    protected object m_onFinish = null;
    protected object m_onLoadTables = null;
    
    public string SceneName
    {
        get
        {
            return m_strSceneName;
        }
        set
        {
            m_strSceneName = value;
        }
    }

	void Start () {
	    StartCoroutine(DoTransition());
	}
    
    protected virtual IEnumerator DoTransition()
    {
        m_kState = TransitionState.Out;
        Prepare();
        float time = 0f;
        
        // Process is first polled with time 0; a false result skips the phase at once.
        while(Process(time))
        {
            time += Time.deltaTime;
            yield return null;
        }
        yield return null;

        m_kState = TransitionState.Hold;

        // Keeps the loading screen alive while the current scene is unloaded.
        DontDestroyOnLoad(this.gameObject);
        yield return null;
        AppFacade.Instance.SendCommand("RemoveUIAttach");

        yield return null;
        
        // Time carries on from the out phase rather than resetting; Process now sees the Hold
        // state, which is where progress-bar subclasses start DoProgress.
        while(Process(time))
        {
            time += Time.deltaTime;
            yield return null;
        }
        yield return null;

        if (LoadAsync)
        {
            AppFacade.Instance.ResMgr.LoadLevelAsync(m_strSceneName, delegate(object[] x)
            {
                if (null != x && x.Length >= 1)
                {
                    m_kAsync = x[0] as AsyncOperation;
                }
            });
            
            // The callback may arrive in a later frame, so this waits for it.
            while (null == m_kAsync)
            {
                yield return null;
            }
            
            // While a subclass holds allowSceneActivation false, this yield does not resume,
            // because the operation only completes after activation is allowed.
            yield return m_kAsync;
        }
        else
        {
            AppFacade.Instance.ResMgr.LoadLevel(m_strSceneName);
        }
        yield return null;

        m_kState = TransitionState.In;
        Prepare();
        time = 0f;
        
        yield return 0;

        // This waits until activation has been allowed; when loading is synchronous, m_kAsync is
        // null and the loop is skipped.
        while (null != m_kAsync && !m_kAsync.allowSceneActivation)
        {
            yield return null;
        }
        // Destroy takes effect at the end of the frame, so LoadFinished below still runs on this
        // component.
        Destroy(this.gameObject);
        
        LoadFinished();
    }
    
    protected abstract bool Process(float elapsedTime);
    
    protected virtual void Prepare()
    {
        // The prepare callback runs only when entering the In state; any value that is not a
        // LuaFunction is ignored.
        if ( m_kState == TransitionState.In && m_onInPrepare is LuaFunction )
        {
            LuaFunction func = (LuaFunction)m_onInPrepare;
            func.Call();
        }
    }
    
    protected virtual void LoadFinished()
    {
        if ( m_onFinish is LuaFunction )
        {
            LuaFunction func = (LuaFunction)m_onFinish;
            func.Call();
        }
    }

    /// <summary>
    /// Requests a loading window built from prefab strRes. Once it exists, the window's
    /// SceneTransition is configured to load scene strName, with the given Lua callbacks.
    /// </summary>
    public static void Transition(string strName,
                                  string strRes, 
                                  object onPrepare, 
                                  object onFinish,
                                  object onLoadTables)
    {
        CreateWndData kWndData = new CreateWndData();
        kWndData.Effect = WindowEffect.None;
        kWndData.Type = WindowType.Window;
        
        kWndData.PrefabName = strRes;
        kWndData.WndName = strRes;
        
        kWndData.Callback = delegate(object kObj) 
        { 
            // Results that are null or not a GameObject are ignored.
            if (null == kObj || 
                kObj is GameObject == false)
            {
                return;
            }
            
            GameObject kO = kObj as GameObject;
            
            SceneTransition kSceneTrans = kO.GetComponent<SceneTransition>();

            kSceneTrans.SceneName = strName;
            kSceneTrans.m_onInPrepare = onPrepare;
            kSceneTrans.m_onFinish = onFinish;
            kSceneTrans.m_onLoadTables = onLoadTables;
        };
        
        AppFacade.Instance.SendCommand("CreateLoadingWindow", kWndData);
    }
}
