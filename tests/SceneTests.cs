/*
 * Runs each scene-transition prefab kind through SceneTransition.Transition and checks the shared
 * outcome. The loading window and the old scene's objects must be gone, Root must survive, the Lua
 * counts must be as expected, and the progress bar must end full. A background thread drives the
 * frames, so a transition that blocks inside a frame fails on the join timeout instead of hanging
 * the test. Two further tests cover LoadLevel keeping DontDestroyOnLoad objects and the model
 * scene adding and then removing SceneMgr.
 */
using System.Linq;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneTests
{
    static Transform UIRoot { get { return Game.Root.transform.Find("UIRoot"); } }

    static GameObject Find(string strName)
    {
        return Player.RootObjects.FirstOrDefault(g => g.name == strName);
    }

    /// <summary>
    /// Each row gives a prefab name and its component text. The progress bar sits at a different
    /// path for each kind, and Immediate has none.
    /// </summary>
    [Theory]
    [InlineData("Loading", ".: RectTransform, SceneTransitionLoading\nProgressBar: RectTransform, Slider")]
    [InlineData("Fade", ".: RectTransform, SceneFadeTransition\nBackground/ProgressBar: RectTransform, Slider")]
    [InlineData("NoFade", ".: RectTransform, SceneTransitionNoFade\nbackground/ProgressBar: RectTransform, Slider")]
    [InlineData("Immediate", ".: RectTransform, SceneTransitionImmediate")]
    public void TransitionPlaysItsPhasesAndEnds(string strKind, string strPrefab)
    {
        LuaManager lua = Game.StartLua();
        string data = Game.UseData();
        Game.Write(data + "/Resources/Prefabs/UI/" + strKind + ".prefab", strPrefab);
        // Only the Loading kind is expected to report this table, as "items=ID;".
        Game.Write(data + "/Resources/Bundles/Tables/cfg/items.csv", "ID");
        GameObject left = new GameObject("Left");
        GameObject wnd = new GameObject("Window");
        wnd.transform.SetParent(UIRoot.Find("UIAttach"));

        SceneTransition.Transition("Battle", "UI/" + strKind, lua.GetFunction("OnPrepare"), lua.GetFunction("OnFinish"), lua.GetFunction("OnLoadTables"));
        // The loading window is taken as UIRoot's last child, which is named after its prefab
        // path.
        Transform loading = UIRoot.GetChild(UIRoot.childCount - 1);
        Assert.Equal("UI/" + strKind, loading.name);
        SceneFadeTransition fade = loading.GetComponent<SceneFadeTransition>();
        if (null != fade)
        {
            // A short fade-out keeps the run quick.
            fade.FadeOutDuration = 0.1f;
        }
        // Tries each kind's bar path and keeps the first one found; for Immediate this is null.
        Transform bar = new[] { "ProgressBar", "Background/ProgressBar", "background/ProgressBar" }.Select(loading.Find).FirstOrDefault(t => null != t);
        Slider slider = null == bar ? null : bar.GetComponent<Slider>();
        // Frames that run while the scene loads (below 0.9): the Fade window steps one a frame.
        System.Reflection.FieldInfo async = typeof(SceneTransition).GetField("m_kAsync", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        int loadFrames = 0;
        // The load's progress moves between frames only, so a window that waits for it without
        // yielding never ends its frame.
        System.Threading.Thread frames = new System.Threading.Thread(() => Game.FramesUntil(() =>
        {
            // m_kAsync is read only from the Fade window. Progress below 0.9 means the scene is
            // still loading, because Unity holds async loads at 0.9 until activation.
            AsyncOperation op = null == fade ? null : async.GetValue(fade) as AsyncOperation;
            loadFrames += null != op && op.progress < 0.9f ? 1 : 0;
            // Unity's == makes a destroyed Transform equal null, which ends the wait.
            return null == loading;
        })) { IsBackground = true };
        frames.Start();

        // Join returns false if the thread is still running after 20 seconds.
        Assert.True(frames.Join(20000), "a frame never ended");
        Assert.True(null == loading);
        Assert.True(null == left);
        Assert.True(null == wnd);
        Assert.NotNull(Find("Root"));
        object[] counts = lua.GetFunction("Counts").Call();
        // The first two counts must each be 1; Lua numbers arrive as double.
        Assert.Equal(1.0, counts[0]);
        Assert.Equal(1.0, counts[1]);
        Assert.Equal(strKind == "Loading" ? "items=ID;" : "", counts[2]);
        if (strKind != "Immediate")
        {
            Assert.Equal(1f, slider.value);
        }
        if (strKind == "Fade")
        {
            // More than ten frames during the load shows the Fade window yielded once per frame
            // while the scene loaded.
            Assert.True(loadFrames > 10, loadFrames + " frames during the load");
        }
    }

    [Fact]
    public void LoadLevelUnloadsWhatIsNotKept()
    {
        GameObject root = Game.Root;
        GameObject left = new GameObject("Left");
        GameObject kept = new GameObject("Kept");
        Object.DontDestroyOnLoad(kept);
        // LoadLevel must destroy Left and keep the DontDestroyOnLoad object.
        AppFacade.Instance.ResMgr.LoadLevel("Town");
        Assert.True(null == left);
        Assert.True(null != kept);
        Object.DestroyImmediate(kept);
    }

    [Fact]
    public void ModelSceneAddsAndRemovesSceneMgr()
    {
        GameObject root = Game.Root;
        // dataPath is pointed at the folder Host.FindAssets returns, where the model scene's
        // assets are.
        Application.dataPath = Host.FindAssets();
        AppFacade.Instance.SendCommand("EnterModelScene");
        Player.Frame();
        Assert.Equal(new Vector3(-2, 0, 0), Find("Cube").transform.position);
        Assert.Equal(new Vector3(2, 0, 0), Find("Sphere").transform.position);

        AppFacade.Instance.SendCommand("LeaveModelScene");
        // SceneMgr is still present right after the command and gone after one frame.
        Assert.NotNull(AppFacade.Instance.GetManager<SceneMgr>());
        Player.Frame();
        Assert.Null(AppFacade.Instance.GetManager<SceneMgr>());
        // The scene's objects outlive SceneMgr, so they are removed by hand.
        Assert.NotNull(Find("Cube"));
        Object.DestroyImmediate(Find("Cube"));
        Object.DestroyImmediate(Find("Sphere"));
    }
}
