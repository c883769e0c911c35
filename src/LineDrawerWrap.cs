/// <summary>
/// Exposes LineDrawer to Lua: Register adds an OnDraw method, a constructor that takes no
/// arguments, a string conversion, and the read/write Vector3 fields StartPos and EndPos. Each
/// callback takes its receiver and arguments from the Lua stack and returns the count of values it
/// pushed. Any exception becomes a Lua error. The property callbacks report a nil receiver as an
/// index on a nil value.
/// </summary>
public class LineDrawerWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(LineDrawer), typeof(System.Object));
		L.RegFunction("OnDraw", OnDraw);
		L.RegFunction("New", _CreateLineDrawer);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.RegVar("StartPos", get_StartPos, set_StartPos);
		L.RegVar("EndPos", get_EndPos, set_EndPos);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateLineDrawer(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// Only an empty argument list builds a LineDrawer; any argument makes New raise an
			// error.
			if (count == 0)
			{
				LineDrawer obj = new LineDrawer();
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: LineDrawer.New");
			}
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int OnDraw(System.IntPtr L)
	{
		try
		{
			// Exactly one stack slot is allowed, the receiver, so OnDraw is called with the
			// instance and no further arguments.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// Unlike the property callbacks, CheckObject validates the receiver's type, so a wrong
			// object errors here rather than at the cast.
			LineDrawer obj = (LineDrawer)LuaInterface.ToLua.CheckObject(L, 1, typeof(LineDrawer));
			obj.OnDraw();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_StartPos(System.IntPtr L)
	{
		// Kept outside the try so the catch can tell a nil receiver apart from other failures.
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LineDrawer obj = (LineDrawer)o;
			// Vector3 is a struct, so ret is a copy. Changing the pushed value in Lua does not
			// move the line; only assigning through set_StartPos does.
			UnityEngine.Vector3 ret = obj.StartPos;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index StartPos on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_EndPos(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LineDrawer obj = (LineDrawer)o;
			UnityEngine.Vector3 ret = obj.EndPos;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index EndPos on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_StartPos(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LineDrawer obj = (LineDrawer)o;
			// ToVector3 converts index 2 without the type check used by the Check functions. The
			// struct is then copied into the field.
			UnityEngine.Vector3 arg0 = LuaInterface.ToLua.ToVector3(L, 2);
			obj.StartPos = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index StartPos on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_EndPos(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LineDrawer obj = (LineDrawer)o;
			UnityEngine.Vector3 arg0 = LuaInterface.ToLua.ToVector3(L, 2);
			obj.EndPos = arg0;
			// Setters push nothing and so return 0.
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index EndPos on a nil value" : e.Message);
		}
	}
}
