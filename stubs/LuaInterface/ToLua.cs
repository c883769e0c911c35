// Stand-in for tolua's LuaInterface, written on MoonSharp: the stack helpers the generated *Wrap
// classes call, working on the running call's frame (see LuaFrame).
using System;
using MoonSharp.Interpreter;

namespace LuaInterface
{
    public static class LuaDLL
    {
        public static int lua_gettop(IntPtr L)
        {
            return LuaFrame.Of(L).Args.Count;
        }

        public static void lua_pushstring(IntPtr L, string s)
        {
            LuaFrame.Of(L).Push(s);
        }

        /// <summary>
        /// Records message as the call's error, raised in Lua once the function returns.
        /// </summary>
        public static int luaL_throw(IntPtr L, string message)
        {
            LuaFrame.Of(L).Error = message ?? "error";
            // Unlike tolua, where luaL_throw raises the error through lua_error and never returns,
            // this returns 0. A wrapper's code after the call therefore still runs, and the error
            // only surfaces once the function has returned.
            return 0;
        }

        public static int toluaL_exception(IntPtr L, Exception e, string msg = null)
        {
            return luaL_throw(L, msg ?? (e == null ? null : e.Message));
        }
    }

    public static class ToLua
    {
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_ToString(IntPtr L)
        {
            try
            {
                object o = ToObject(L, 1);
                LuaDLL.lua_pushstring(L, o == null ? "nil" : o.ToString());
                return 1;
            }
            catch (Exception e)
            {
                return LuaDLL.toluaL_exception(L, e);
            }
        }

        public static void PushObject(IntPtr L, object o)
        {
            LuaFrame.Of(L).Push(o);
        }

        public static void Push(IntPtr L, UnityEngine.Object o)
        {
            LuaFrame.Of(L).Push(o);
        }

        public static void Push(IntPtr L, UnityEngine.Vector3 v)
        {
            LuaFrame.Of(L).Push(v);
        }

        /// <summary>
        /// The C# object of a userdata argument, or the plain value (numbers as double, tables as
        /// LuaTable); null past the last argument.
        /// </summary>
        public static object ToObject(IntPtr L, int stackPos)
        {
            LuaFrame frame = LuaFrame.Of(L);
            return frame.State.ToObject(frame.Arg(stackPos));
        }

        public static string CheckString(IntPtr L, int pos)
        {
            DynValue v = LuaFrame.Of(L).Arg(pos);
            if (v.IsNil())
            {
                return null;
            }
            if (v.Type != DataType.String && v.Type != DataType.Number)
            {
                throw ArgError(pos, "string", v);
            }
            return v.CastToString();
        }

        public static object CheckUnityObject(IntPtr L, int pos, Type t)
        {
            object o = ToObject(L, pos);
            if (o != null && !t.IsInstanceOfType(o))
            {
                throw ArgError(pos, t.Name, LuaFrame.Of(L).Arg(pos));
            }
            return o;
        }

        public static object CheckObject(IntPtr L, int pos, Type t)
        {
            object o = ToObject(L, pos);
            if (o == null || !t.IsInstanceOfType(o))
            {
                throw ArgError(pos, t.Name, LuaFrame.Of(L).Arg(pos));
            }
            return o;
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = LuaDLL.lua_gettop(L);
            if (n != count)
            {
                throw new LuaException(string.Format("no overload for method takes '{0}' arguments", n));
            }
        }

        /// <summary>
        /// Reads a table {x=, y=, z=}; missing fields are 0.
        /// </summary>
        public static UnityEngine.Vector3 ToVector3(IntPtr L, int pos)
        {
            DynValue v = LuaFrame.Of(L).Arg(pos);
            if (v.Type != DataType.Table)
            {
                throw ArgError(pos, "Vector3", v);
            }
            Func<string, float> get = k => (float)(v.Table.Get(k).CastToNumber() ?? 0);
            return new UnityEngine.Vector3(get("x"), get("y"), get("z"));
        }

        private static LuaException ArgError(int pos, string expected, DynValue got)
        {
            string name = got.Type == DataType.UserData && got.UserData.Object != null
                ? got.UserData.Object.GetType().Name : got.Type.ToLuaTypeString();
            return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", pos, expected, name));
        }
    }
}
