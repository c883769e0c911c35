/*
 * Exercises small UI behaviours one at a time on objects built by New and removed with Kill.
 * Player.Frame and Player.Run advance frames, and GL.FrameLines and GUILayout.FrameLabels show
 * what was drawn. Set writes private fields through reflection where a component needs a value
 * before it can run. Most checks read positions, scales, colours or the order of events after a
 * known number of frames, so the expected numbers follow from those frame counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UITests
{
    static GameObject New(string name, GameObject parent = null, string tag = "Untagged")
    {
        // The tag is set at creation; Camera.main finds a camera by the MainCamera tag.
        var go = new GameObject(name) { tag = tag };
        // worldPositionStays is false, so the local position is kept under the parent.
        if (parent) { go.transform.SetParent(parent.transform, false); }
        return go;
    }

    /// <summary>
    /// Only instance fields declared on the object's own runtime type are found, not private fields
    /// of a base class.
    /// </summary>
    static void Set(object o, string field, object v) =>
        o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, v);

    static void Kill(params GameObject[] gos) => Array.ForEach(gos, GameObject.DestroyImmediate);

    [Fact]
    public void Screen2DDrawer_DrawsAfterRenderUntilRemoved()
    {
        var drawer = New("Cam", null, "MainCamera").AddComponent<Camera>().gameObject.AddComponent<Screen2DDrawer>();
        // Gives the drawer a material to draw with.
        Set(drawer, "m_kLineMatrial", new Material());
        var line = new LineDrawer { EndPos = new Vector3(1, 1, 0) };
        // Matches the line drawer's red segment from the origin to EndPos.
        Predicate<GL.Line> drawn = l => l.from == Vector3.zero && l.to == line.EndPos && l.color == Color.red;
        // A null drawer and two default shape drawers are added alongside the line, and the line
        // must still be drawn.
        foreach (var d in new IDrawer[] { null, new CircleDrawer(), new PolygonDrawer(), line }) { drawer.AddDrawer(d); }
        Player.Frame();
        Assert.True(GL.FrameLines.Exists(drawn));
        // After removal, the next frame has no such line.
        drawer.RemoveDrawer(line); Player.Frame();
        Assert.False(GL.FrameLines.Exists(drawn));
        Kill(drawer.gameObject);
    }

    [Fact]
    public void LogManager_LogEnableSilences()
    {
        var log = Game.Root ? AppFacade.Instance.LogMgr : null;
        // Output written while disabled must not appear; enabled output is prefixed with "Log: "
        // and "Error: ".
        log.LogEnable = false; log.Log("ui-log-off"); log.LogError("ui-error-off");
        log.LogEnable = true; log.Log("ui-log-on"); log.LogError("ui-error-on");
        Assert.True(Game.Logged("Log: ui-log-on") && Game.Logged("Error: ui-error-on"));
        Assert.False(Game.Logged("ui-log-off") || Game.Logged("ui-error-off"));
    }

    [Fact]
    public void LogBehaviour_ShowsLatestScreenLogAndPushesToggle()
    {
        var log = Game.Root ? AppFacade.Instance.LogMgr : null;
        var lb = New("Log").AddComponent<LogBehaviour>();
        // Only the latest screen log is shown, wrapped in a red colour tag.
        lb.ScreenLog("first"); lb.ScreenLog("hi");
        // The frame copies m_Enable, true here, into LogEnable, so the false set just before is
        // overwritten.
        log.LogEnable = false; Player.Frame();
        Assert.Equal(new[] { "<color=red>hi</color>" }, GUILayout.FrameLabels);
        Assert.True(log.LogEnable);
        lb.ClearScreenLog();
        // With m_Enable false, the next frame turns LogEnable off and shows the cleared log as an
        // empty red tag.
        Set(lb, "m_Enable", false); Player.Frame();
        Assert.Equal(new[] { "<color=red></color>" }, GUILayout.FrameLabels);
        Assert.False(log.LogEnable);
        Kill(lb.gameObject);
        log.LogEnable = true;
    }

    [Fact]
    public void UIClickListener_RaisesFourEvents()
    {
        var go = New("Btn");
        var l = go.AddComponent<UIClickListener>();
        var got = new List<object>();
        l.OnClickDown += g => got.Add(g);
        l.OnClickUp += g => got.Add("up");
        l.OnClickExit += g => got.Add("exit");
        l.OnClick += g => got.Add("click");
        var e = new PointerEventData();
        // Down passes the GameObject; the other handlers add fixed markers so the order can be
        // checked.
        l.OnPointerDown(e); l.OnPointerUp(e); l.OnPointerExit(e); l.OnPointerClick(e);
        Assert.Equal(new object[] { go, "up", "exit", "click" }, got);
        Kill(go);
    }

    [Fact]
    public void CustomDropdown_OpensListAndCallsOnClick()
    {
        object[] got = null;
        var e = new PointerEventData();
        var dd = New("Dropdown").AddComponent<CustomDropdown>();
        dd.onClick = (g, ev) => got = new object[] { g, ev };
        // A click builds a "Dropdown List" child and passes both the object and the event to
        // onClick.
        dd.OnPointerClick(e);
        Assert.NotNull(dd.transform.Find("Dropdown List"));
        Assert.Equal(new object[] { dd.gameObject, e }, got);
        Kill(dd.gameObject);
    }

    [Fact]
    public void ScrollToCenterMap_MovesToNeighbourCentresClamped()
    {
        var view = New("Scroll");
        var content = New("Content", view).AddComponent<RectTransform>();
        // Three children 100 wide give centres 100 apart, so content x reaches 0, -100 and -200.
        for (int i = 0; i < 3; ++i) { New("Item" + i, content.gameObject).AddComponent<RectTransform>().sizeDelta = new Vector2(100, 9); }
        view.AddComponent<ScrollRect>().content = content;
        var map = view.AddComponent<ScrollToCenterMap>();
        Func<float, bool> at = x => Math.Abs(content.localPosition.x - x) < 0.05f;
        // Moving left from the first child stays at x = 0.
        map.moveTo("Lbtn"); Player.Run(2);
        Assert.True(at(0) && map.CurCenterChildItem.name == "Item0");
        map.moveTo("Rbtn");
        Assert.True(Game.FramesUntil(() => at(-100)));
        // Three more moves right from Item1 stop at the last child, x = -200.
        map.moveTo("Rbtn"); map.moveTo("Rbtn"); map.moveTo("Rbtn");
        Assert.True(Game.FramesUntil(() => at(-200)) && map.CurCenterChildItem.name == "Item2");
        var e = new PointerEventData(); // drag right: previous child
        map.OnBeginDrag(e);
        // A 30-unit drag to the right is enough to snap to the previous child at -100 instead of
        // returning to -200.
        content.localPosition += new Vector3(30, 0, 0);
        map.OnDrag(e); map.OnEndDrag(e);
        Assert.True(Game.FramesUntil(() => at(-100)));
        Kill(view);
    }

    [Fact]
    public void HUDSorter_OrdersChildrenByZ()
    {
        var hud = New("HUD");
        hud.AddComponent<HUDSorter>();
        // Children are added as z3, z1, z2, each with x = -z. One frame must reorder them by
        // ascending z.
        foreach (int z in new[] { 3, 1, 2 }) { New("z" + z, hud).transform.localPosition = new Vector3(-z, 0, z); }
        Player.Frame();
        Assert.Equal(new[] { "z1", "z2", "z3" }, Enumerable.Range(0, 3).Select(i => hud.transform.GetChild(i).name));
        Kill(hud);
    }

    [Fact]
    public void Follow3DObject_StaysOverTheTarget()
    {
        GameObject main = New("Main", null, "MainCamera"), ui = New("UI", null, "UICamera"), target = New("T"), label = New("L");
        main.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        ui.AddComponent<Camera>().transform.position = new Vector3(100, 0, 0);
        label.AddComponent<Follow3DObject>().Target = target.transform;
        target.transform.position = new Vector3(1, 2, 3); Player.Frame();
        // Target plus one unit up, moved from the main camera's offset to the UI camera's:
        // (1,2,3)+(0,1,0)-(0,0,-10)+(100,0,0) = (101,3,13).
        Assert.True(label.transform.position == target.transform.position + Vector3.up - Camera.main.transform.position + ui.transform.position);
        Kill(main, ui, target, label);
    }

    [Fact]
    public void TextSpacing_SpreadsEachLineAroundItsCentre()
    {
        var go = New("Text");
        var text = go.AddComponent<Text>();
        text.text = "abc\nde"; text.fontSize = 20; text.alignment = TextAnchor.MiddleCenter;
        var ts = go.AddComponent<TextSpacing>();
        ts.spacing = 50; // 10 per letter at size 20
        var vh = new VertexHelper();
        // Six quads, one per character including the line break, placed 100 apart. Each quad takes
        // 6 vertices in the stream, 36 in all.
        for (int i = 0; i < 6; ++i) { vh.AddUIVertexQuad(Enumerable.Repeat(new UIVertex { position = Vector3.right * i * 100 }, 4).ToArray()); }
        ts.ModifyMesh(vh);
        var verts = new List<UIVertex>(); vh.GetUIVertexStream(verts);
        float[] shift = { -10, 0, 10, 0, -5, 5 }; // the line break's quad stays
        // Vertex v belongs to quad v / 6. For example quad 4, the d, sits at 400 and moves by -5,
        // because a two-letter line spreads ±5 around its centre while abc spreads -10, 0, 10.
        for (int v = 0; v < 36; ++v) { Assert.Equal(v / 6 * 100 + shift[v / 6], verts[v].position.x); }
        Kill(go);
    }

    [Fact]
    public void UIAnim_RecordSlidesInAndDisappears()
    {
        var tpl = New("record");
        for (int i = 0; i < 4; ++i)
        {
            var row = New("Row", tpl);
            // Rows start 500 to the left and must slide to x = 0 within 15 frames.
            row.transform.localPosition = new Vector3(-500, -50 * i, 0);
            New("Icon", New("Icons", row)).AddComponent<Image>();
            New("Label", row).AddComponent<Text>();
        }
        tpl.AddComponent<UIAnim>();
        var rec = GameObject.Instantiate(tpl);
        // The template is destroyed, so only the clone's UIAnim remains.
        Kill(tpl);
        var rows = Enumerable.Range(0, 4).Select(rec.transform.GetChild).ToArray();
        var art = rows.SelectMany(r => new[] { r.Find("Icons/Icon"), r.Find("Label") }).Select(t => t.GetComponent<Graphic>()).ToArray();
        Player.Run(15);
        for (int i = 0; i < 4; ++i) { Assert.True(rows[i].localPosition == new Vector3(0, -50 * i, 0)); }
        // Disappear is expected to move the rows right and fade their graphics before the record
        // is destroyed.
        AppFacade.Instance.SendCommand(MessageName.Disappear);
        Assert.True(Game.FramesUntil(() => !rec, 2));
        Assert.True(rows.All(r => r.localPosition.x > 0) && art.All(g => g.color.a < 1));
    }

    [Fact]
    public void UIAnim_ClicksScaleAndFade()
    {
        GameObject btn = New("Btn"), guide = New("Guide"), cue = New("Cue");
        var anim = New("Anim").AddComponent<UIAnim>();
        btn.AddComponent<RectTransform>().gameObject.AddComponent<Button>();
        var cueText = cue.AddComponent<Text>();
        Func<GameObject, float> scale = o => o.transform.localScale.x;
        Player.Frame();
        // All three click animations start on the same frame.
        anim.BtnClickDown(btn); anim.GuideClickAnim(guide); anim.CueClickAnim(cue);
        Player.Run(2);
        // After two frames the guide has grown and the cue is fading but still active.
        Assert.True(scale(guide) > 1 && cueText.color.a < 1 && cue.activeSelf);
        Player.Run(10);
        // Ten frames later the pressed button holds at 1.5 and the guide is back at 1.
        Assert.Equal(new[] { 1.5f, 1f }, new[] { scale(btn), scale(guide) });
        // Release returns the button to 1. The cue ends up hidden with its alpha back at 1.
        anim.BtnClickUpAndExit(btn); Player.Run(10);
        Assert.Equal(1f, scale(btn));
        Assert.True(Game.FramesUntil(() => !cue.activeSelf) && cueText.color.a == 1);
        Kill(anim.gameObject, btn, guide, cue);
    }

    [Fact]
    public void BMGlyph_TrimAndKerning()
    {
        var g = new BMGlyph { x = 2, y = 1, width = 10, height = 10 };
        // Trims the glyph, spanning x 2..12 and y 1..11, to x 5..8 and y 4..9. x becomes 5, width
        // 8-5 = 3 and offsetX 5-2 = 3. y becomes 4, height 9-4 = 5 and offsetY 4-1 = 3.
        g.Trim(5, 4, 8, 9);
        Assert.Equal(new[] { 5, 3, 3, 4, 5, 3 }, new[] { g.x, g.width, g.offsetX, g.y, g.height, g.offsetY });
        // A second value for 'A' replaces the first rather than adding an entry.
        g.SetKerning('A', -2); g.SetKerning('V', 3); g.SetKerning('A', -1); g.SetKerning(0, 7);
        Assert.Equal(new[] { -1, 3, 0, 0 }, new[] { g.GetKerning('A'), g.GetKerning('V'), g.GetKerning('X'), g.GetKerning(0) });
        // Three characters, at two entries each, make six.
        Assert.Equal(6, g.kerning.Count); // 'A' once
    }

    [Fact]
    public void GameMain_QuitsOnAndroidWhenEscapeIsHeld()
    {
        Assert.True(Game.Root);
        var platform = Application.platform;
        // Add returns false if Escape was already held, so held records whether to leave it
        // pressed afterwards.
        bool held = !Input.HeldKeys.Add(KeyCode.Escape);
        Player.Run(0); // clears a stray Quit
        int elsewhere = Player.Run(2);
        Application.platform = RuntimePlatform.Android;
        // Run is expected to count two frames elsewhere but only one of three on Android, where a
        // held Escape quits.
        int android = Player.Run(3);
        // Platform and key are restored before asserting, so a failed check leaves no changed
        // state behind.
        Application.platform = platform;
        if (!held) { Input.HeldKeys.Remove(KeyCode.Escape); }
        Assert.Equal(new[] { 2, 1 }, new[] { elsewhere, android });
    }
}
