/*
 * Tests the window commands sent through AppFacade. Each test writes prefab files or builds a
 * template, sends a command carrying CreateWndData, and records whatever the command passes to the
 * data's Callback in a list. It then checks each window's name, parent and cleanup. Async creation
 * is awaited by stepping frames until the list grows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WindowTests
{
    static Transform UIRoot { get { return Game.Root.transform.Find("UIRoot"); } }
    static Transform UIAttach { get { return UIRoot.Find("UIAttach"); } }
    static Transform HUDAttach { get { return UIRoot.Find("HUDAttach"); } }

    /// <summary>
    /// WndName drops the first three characters of the prefab path, so "UI/Login" becomes "Login",
    /// which the first test asserts as the window's name.
    /// </summary>
    static CreateWndData Send(string strMsg, string strPrefab, bool bAsync, List<object> got)
    {
        CreateWndData kData = new CreateWndData();
        kData.PrefabName = strPrefab;
        kData.WndName = strPrefab.Substring(3);
        kData.Async = bAsync;
        kData.Callback = o => got.Add(o);
        AppFacade.Instance.SendCommand(strMsg, kData);
        return kData;
    }

    static void UsePrefabs()
    {
        string data = Game.UseData();
        Game.Write(data + "/Resources/Prefabs/UI/Login.prefab", ".: RectTransform\nButton: RectTransform, Button");
        Game.Write(data + "/Resources/Prefabs/UI/Shop.prefab", ".: RectTransform");
    }

    [Fact]
    public void CreateWindowPutsANamedCopyUnderItsParent()
    {
        UsePrefabs();
        List<object> got = new List<object>();
        // The parent is offset to x=10 during creation, so the zero localPosition assert shows the
        // window is placed at zero relative to its parent rather than keeping a world position.
        UIAttach.localPosition = new Vector3(10, 0, 0);
        Send("CreateWindow", "UI/Login", false, got);
        UIAttach.localPosition = Vector3.zero;
        GameObject wnd = (GameObject)got[0];
        Assert.Equal("Login", wnd.name);
        Assert.Same(UIAttach, wnd.transform.parent);
        Assert.Equal(Vector3.zero, wnd.transform.localPosition);
        Assert.NotNull(wnd.transform.Find("Button").GetComponent<Button>());

        Send("CreateWindow", "UI/Shop", true, got);
        // An async request has not called back yet right after sending.
        Assert.Single(got);
        Game.FramesUntil(() => got.Count == 2);
        Assert.Same(UIAttach, ((GameObject)got[1]).transform.parent);

        // A missing prefab still calls back, with null, so got[2] exists.
        Send("CreateWindow", "UI/None", false, got);
        Assert.Null(got[2]);
        AppFacade.Instance.SendCommand("RemoveUIAttach");
        Player.Frame();
        Assert.Equal(0, UIAttach.childCount);
    }

    [Fact]
    public void HUDAndLoadingWindowsGoToTheirFixedParents()
    {
        UsePrefabs();
        List<object> got = new List<object>();
        CreateWndData kHUD = new CreateWndData();
        kHUD.Parent = UIAttach.gameObject;
        kHUD.PrefabName = "UI/Shop";
        kHUD.Callback = o => got.Add(o);
        // Parent is set to UIAttach, yet both HUD windows are expected under HUDAttach, so
        // CreateHUDObj does not use the given parent.
        AppFacade.Instance.SendCommand("CreateHUDObj", kHUD);
        Send("CreateHUDObj", "UI/Shop", true, got);
        Game.FramesUntil(() => got.Count == 2);
        Send("CreateLoadingWindow", "UI/Login", true, got);

        Assert.Same(HUDAttach, ((GameObject)got[0]).transform.parent);
        Assert.Same(HUDAttach, ((GameObject)got[1]).transform.parent);
        Assert.Same(UIRoot, ((GameObject)got[2]).transform.parent);
        // The loading window sits directly under UIRoot, outside the attach nodes that
        // RemoveUIAttach is checked against, so it is destroyed by hand.
        Object.DestroyImmediate((GameObject)got[2]);
        AppFacade.Instance.SendCommand("RemoveUIAttach");
        Player.Frame();
        Assert.Equal(0, HUDAttach.childCount);
    }

    [Fact]
    public void GetWindowPrefabUsesTheSendersCacheAndDestroyWindowRemovesIt()
    {
        Transform attach = UIAttach;
        GameObject template = new GameObject("Tpl");
        template.AddComponent<RectTransform>();
        List<object> got = new List<object>();
        CreateWndData kData = new CreateWndData();
        kData.Prefabs["Shop"] = template;
        kData.Callback = o => got.Add(o);
        kData.PrefabName = "Other";
        // The name "Other" is not a key in kData.Prefabs, and no callback follows, unlike
        // CreateWindow's null.
        AppFacade.Instance.SendCommand("GetWindowPrefab", kData);
        Assert.Empty(got);
        kData.PrefabName = "Shop";
        AppFacade.Instance.SendCommand("GetWindowPrefab", kData);
        GameObject wnd = (GameObject)got[0];
        Assert.Same(attach, wnd.transform.parent);
        Assert.NotSame(template, wnd);

        DestroyWndData kDestroy = new DestroyWndData();
        kDestroy.Object = wnd;
        AppFacade.Instance.SendCommand("DestroyWindow", kDestroy);
        // Unity's overloaded == still sees the window right after DestroyWindow and reports it
        // null only after a frame.
        Assert.True(null != wnd);
        Player.Frame();
        Assert.True(null == wnd);
        Object.DestroyImmediate(template);
    }
}
