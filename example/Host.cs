using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's part that Unity's boot scene plays: Root (tag "Root", GameMain) holding UIRoot (tag
/// "UIRoot") with UIAttach and HUDAttach; then frames run and the hierarchy is printed.
/// Usage: Example.exe [frames] [resURL]; with resURL, HotUpdate is sent after the first frame.
/// </summary>
public static class Host
{
    public static int Main(string[] args)
    {
        int frames = 90;
        string strResURL = string.Empty;
        foreach (string arg in args)
        {
            int n;
            if (int.TryParse(arg, out n))
            {
                frames = n;
            }
            else
            {
                strResURL = arg;
            }
        }
        Application.dataPath = FindAssets();
        Boot(strResURL);
        if (!string.IsNullOrEmpty(strResURL))
        {
            // As the game's own script would, once the start has run.
            frames -= Player.Run(1);
            AppFacade.Instance.SendCommand("HotUpdate");
        }
        Player.Run(frames);
        foreach (GameObject go in Player.RootObjects)
        {
            Print(go.transform, string.Empty);
        }
        return 0;
    }

    /// <summary>
    /// The repo's Assets folder, found upwards from the program's folder.
    /// </summary>
    public static string FindAssets()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); null != d; d = d.Parent)
        {
            string strPath = Path.Combine(d.FullName, "Assets");
            if (Directory.Exists(strPath))
            {
                return strPath;
            }
        }
        return Path.GetFullPath("Assets");
    }

    /// <summary>
    /// Builds the boot scene's objects; m_ResURL is set as the inspector would.
    /// </summary>
    public static GameObject Boot(string strResURL)
    {
        GameObject root = new GameObject("Root");
        root.tag = "Root";
        GameObject uiRoot = new GameObject("UIRoot");
        uiRoot.tag = "UIRoot";
        uiRoot.AddComponent<RectTransform>();
        uiRoot.transform.SetParent(root.transform);
        foreach (string strName in new string[] { "UIAttach", "HUDAttach" })
        {
            GameObject attach = new GameObject(strName);
            attach.AddComponent<RectTransform>();
            attach.transform.SetParent(uiRoot.transform);
        }
        GameMain main = root.AddComponent<GameMain>();
        typeof(GameMain).GetField("m_ResURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, strResURL);
        return root;
    }

    static void Print(Transform t, string strIndent)
    {
        string[] comps = Array.ConvertAll(t.gameObject.GetComponents<Component>(), c => c.GetType().Name);
        Console.WriteLine(strIndent + t.name + " [" + string.Join(", ", comps) + "]");
        for (int i = 0; i < t.childCount; i++)
        {
            Print(t.GetChild(i), strIndent + "  ");
        }
    }
}
