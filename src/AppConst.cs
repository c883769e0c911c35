/*
 * Holds fixed application settings and builds folder paths from Unity's Application paths.
 */
using UnityEngine;

public class AppConst {
    public const int GameFrameRate = 30;  //游戏帧频

    public const string AppName = "Develop";               //应用程序名称

    /// <summary>
    /// 框架根目录
    /// </summary>
    public static string FrameworkRoot
    {
        get
        {
            // For example, with dataPath ending in /Assets this yields .../Assets/Develop, with no
            // trailing slash, unlike ResDir.
            return Application.dataPath + "/" + AppConst.AppName;
        }
    }

    /// <summary>
    /// 本地AssetBundle目录
    /// </summary>
    public static string AssetBundleDir
    {
        get
        {
            // Points at Unity's StreamingAssets folder, not at a folder under FrameworkRoot.
            return Application.streamingAssetsPath;
        }
    }

    /// <summary>
    /// 本地资源目录
    /// </summary>
    public static string ResDir
    {
        get
        {
            return Application.dataPath + "/Resources/";
        }
    }

    /// <summary>
    /// AssetBundle后缀
    /// </summary>
    public static string ABPostfix
    {
        get
        {
            return ".unity3d";
        }
    }

}
