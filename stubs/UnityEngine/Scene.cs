// Stand-in for UnityEngine.SceneManagement: scenes are not written, so a loaded scene is empty; loading
// one unloads every root object not kept by DontDestroyOnLoad.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Real seconds an async load takes to reach 0.9; progress moves between frames only.</summary>
        private const float LoadSeconds = 0.5f;
        private static readonly List<SceneLoad> s_Loads = new List<SceneLoad>();

        public static void LoadScene(string sceneName)
        {
            foreach (GameObject go in GameObject.s_Scene.ToArray())
            {
                if (null == go.transform.parent && !go.m_Keep) { Object.DestroyImmediate(go); }
            }
            Debug.Log("Scene loaded: " + sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            SceneLoad load = new SceneLoad(sceneName, Player.s_LastFrame);
            s_Loads.Add(load);
            return load;
        }

        /// <summary>Swaps in each load that reached 0.9 and may activate; called at each frame.</summary>
        internal static void Step()
        {
            foreach (SceneLoad load in s_Loads.ToArray())
            {
                if (load.allowSceneActivation && load.progress >= 0.9f)
                {
                    s_Loads.Remove(load);
                    LoadScene(load.m_Name);
                    load.m_Done = true;
                }
            }
        }

        private sealed class SceneLoad : AsyncOperation
        {
            internal readonly string m_Name;
            private readonly float m_Start;
            internal bool m_Done;

            internal SceneLoad(string name, float start) { m_Name = name; m_Start = start; }
            public override bool isDone { get { return m_Done; } }
            public override float progress
            {
                get { return m_Done ? 1f : Mathf.Min(0.9f, 0.9f * (Player.s_LastFrame - m_Start) / LoadSeconds); }
            }
        }
    }
}
