-- Entry point of the game's Lua, called by LuaManager once Main.lua has run.
function Main()
    print("Lua Main")
end
