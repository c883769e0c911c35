function Main()
    local d = DestroyWndData.New()
    d.WndName = "shop"
    local l = LineDrawer.New()
    l.StartPos = {x = 1, y = 2, z = 3}
    l:OnDraw()
    result = {d.WndName, l.StartPos.y, tostring(d)}
end

function Result()
    return result
end

function BadNew()
    return DestroyWndData.New(1)
end

function BadDraw()
    LineDrawer.OnDraw()
end

function OnWindow(obj)
    local d = DestroyWndData.New()
    d.Object = obj
    window = d
end

function Window()
    return window
end
