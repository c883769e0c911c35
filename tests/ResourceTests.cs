/*
 * Builds fake bundles and Resources files in a fresh data folder with Game.UseData, Game.Zip and
 * Game.Write, then checks how ResourceManager and the bundle manager resolve names. Bundles are
 * read from streamingAssetsPath. The StreamingAssets file serves as the manifest, with one
 * "bundle: dependency" per line. A name is looked up first as a bundle named by the full path,
 * then as the bundle named after its folder, then in Resources. Typed loads fall back to a Default
 * asset.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ResourceTests
{
    static ResourceManager Res { get { return AppFacade.Instance.ResMgr; } }

    [Fact]
    public void BundleLoadsWithItsManifestDependencies()
    {
        Game.UseData();
        string sa = Application.streamingAssetsPath;
        // Game.Zip takes the file path followed by pairs of asset name and content.
        Game.Zip(sa + "/ui/login.unity3d", "assets/ui/login.prefab", ".: RectTransform");
        Game.Zip(sa + "/common.unity3d", "assets/common/font.txt", "f");
        Game.Zip(sa + "/hud.unity3d", "assets/hud/panel.prefab", "", "assets/hud/bar.prefab", "");
        Game.Zip(sa + "/font.unity3d", "assets/font/a.txt", "a");
        // Each line maps a bundle to its dependency: ui/login needs common, and hud needs font.
        Game.Zip(sa + "/StreamingAssets", "AssetBundleManifest", "ui/login.unity3d: common.unity3d\nhud.unity3d: font.unity3d\n");

        GameObject login = Res.Load("ui/login") as GameObject;
        Assert.Equal("login", login.name);
        // A folder's bundle: loaded again after Load unloads it, cached and given its dependencies
        // under its own name.
        Assert.Equal("panel", Res.Load("hud/panel").name);
        Assert.Equal("bar", Res.Load("hud/bar").name);
        // Both assets come from the same cached hud bundle object.
        Assert.Same(AppFacade.Instance.ABMgr.LoadSync("hud/panel"), AppFacade.Instance.ABMgr.LoadSync("hud/bar"));
        // common and font still load after their files are deleted, so they must have been loaded
        // and kept as dependencies earlier.
        File.Delete(sa + "/common.unity3d");
        File.Delete(sa + "/font.unity3d");
        Assert.NotNull(AppFacade.Instance.ABMgr.LoadSync("common"));
        Assert.NotNull(AppFacade.Instance.ABMgr.LoadSync("font"));
    }

    /// <summary>
    /// There is no hud/panel bundle, so the hud bundle answers. No bundle exists for res/login at
    /// all, so Resources answers.
    /// </summary>
    [Fact]
    public void BundleNamedAfterTheFolderIsTheFallbackThenResources()
    {
        string data = Game.UseData();
        Game.Zip(Application.streamingAssetsPath + "/hud.unity3d", "assets/hud/panel.prefab", ".: RectTransform");
        Game.Write(data + "/Resources/res/login.prefab", ".: RectTransform\nButton: Button");

        Assert.Equal("panel", Res.Load("hud/panel").name);
        Assert.Equal("login", Res.Load("res/login").name);
        // Passing true asks for an instance, which gets Unity's (Clone) suffix and keeps its
        // Button child.
        GameObject copy = Res.Load("res/login", true) as GameObject;
        Assert.Equal("login(Clone)", copy.name);
        Assert.NotNull(copy.transform.Find("Button").GetComponent<UnityEngine.UI.Button>());
        Object.DestroyImmediate(copy);
        // A name found nowhere gives null from both managers.
        Assert.Null(Res.Load("res/none"));
        Assert.Null(AppFacade.Instance.ABMgr.LoadSync("res/none"));
    }

    [Fact]
    public void AsyncLoadsCallBackFromBundleAndResources()
    {
        string data = Game.UseData();
        Game.Zip(Application.streamingAssetsPath + "/all.unity3d", "assets/all/a.prefab", "", "assets/all/b.txt", "b");
        Game.Write(data + "/Resources/some/a.prefab", "");
        Game.Write(data + "/Resources/some/b.txt", "b");
        List<object[]> got = new List<object[]>();
        // Two whole-folder loads (one from a bundle, one from Resources) and two single loads;
        // each callback adds its result array.
        Res.LoadAllAsync("all", x => got.Add(x));
        Res.LoadAllAsync("some", x => got.Add(x));
        Res.LoadAsync("all/a", x => got.Add(x), true);
        Res.LoadAsync("some/b", ResType.ResType_Text, x => got.Add(x));
        // The wait's result is not asserted, so a timeout shows up as the count check below.
        Game.FramesUntil(() => got.Count == 4);

        Assert.Equal(4, got.Count);
        // Folder loads return a List<Object> with a before b.
        foreach (object[] x in got.FindAll(r => r[0] is List<Object>))
        {
            Assert.Equal(new[] { "a", "b" }, ((List<Object>)x[0]).ConvertAll(o => o.name));
        }
        Assert.Contains(got, x => x[0] is GameObject && ((GameObject)x[0]).name == "a(Clone)");
        Assert.Contains(got, x => x[0] is TextAsset && ((TextAsset)x[0]).text == "b");
    }

    [Fact]
    public void TypedLoadsFallBackToTheirDefault()
    {
        string data = Game.UseData();
        Game.Write(data + "/Resources/art/icon.png", "");
        Game.Write(data + "/Resources/art/Default.png", "");
        Game.Write(data + "/Resources/art/Default.mat", "");
        Game.Write(data + "/Resources/Bundles/Tables/cfg/a.csv", "a");
        Game.Write(data + "/Resources/Bundles/Tables/cfg/b.txt", "b");
        Game.Write(data + "/Resources/lua/main.lua", "x = 1");

        Assert.Equal("icon", Res.LoadSprite("art/icon").name);
        Assert.Equal("Default", Res.LoadSprite("art/none").name);
        Assert.Equal("Default", Res.LoadTexture("art/none").name);
        Assert.Equal("Default", Res.LoadMaterial("art/icon").name);
        Assert.Equal(2, Res.LoadTables("cfg").Length);
        Assert.Equal("x = 1", System.Text.Encoding.UTF8.GetString(Res.LoadLua("lua/main")));
        Assert.Equal("x = 1", Res.LoadTextAsset("lua/main").text);
        Assert.Null(Res.LoadText("lua/none"));
    }
}
