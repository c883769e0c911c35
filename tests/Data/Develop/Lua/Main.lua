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

prepared, finished, tables = 0, 0, ""

function OnPrepare()
    prepared = prepared + 1
end

function OnFinish()
    finished = finished + 1
end

function OnLoadTables(transition)
    return {"cfg"}, function(name, text)
        tables = tables .. name .. "=" .. text .. ";"
    end
end

function Counts()
    return prepared, finished, tables
end
