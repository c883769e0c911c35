/*
 * Starts the Lua side with Game.StartLua and checks what its script does with the wrapped types:
 * it draws a GL line, returns values from Result, raises LuaException on bad calls, and receives a
 * created window in a Lua callback.
 */
using LuaInterface;
using UnityEngine;
using Xunit;

public class LuaTests
{
    [Fact]
    public void MainUsesBothWrappedClasses()
    {
        LuaManager lua = Game.StartLua();
        Assert.Contains(GL.FrameLines, l => l.from == new Vector3(1, 2, 3) && l.to == Vector3.up);

        object[] result = ((LuaTable)lua.GetFunction("Result").Call()[0]).ToArray();
        Assert.Equal("shop", result[0]);
        // Lua numbers come back as double, so 2.0 rather than 2.
        Assert.Equal(2.0, result[1]);
        Assert.Equal(new DestroyWndData().ToString(), result[2]);
    }

    [Fact]
    public void WrongArgumentsRaiseLuaException()
    {
        LuaManager lua = Game.StartLua();
        Assert.Throws<LuaException>(() => lua.GetFunction("BadNew").Call());
        Assert.Throws<LuaException>(() => lua.GetFunction("BadDraw").Call());
    }

    [Fact]
    public void CreateWindowCallsTheLuaCallbackWithTheWindow()
    {
        LuaManager lua = Game.StartLua();
        CreateWndData kData = new CreateWndData();
        kData.PrefabName = "Lua/Wnd";
        kData.WndName = "LuaWnd";
        kData.LuaCallback = lua.GetFunction("OnWindow");
        AppFacade.Instance.SendCommand("CreateWindow", kData);

        // Window is read right after SendCommand, so the Lua callback must already have run.
        DestroyWndData kWnd = (DestroyWndData)lua.GetFunction("Window").Call()[0];
        Assert.Equal("LuaWnd", kWnd.Object.name);
        AppFacade.Instance.SendCommand("DestroyWindow", kWnd);
        // The window reads as null only after a frame has run.
        Player.Frame();
        Assert.True(null == kWnd.Object);
    }
}
