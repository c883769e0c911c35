/// <summary>
/// Exposes DestroyWndData to Lua: Register declares the class with a constructor that takes no
/// arguments, a string conversion, and the read/write fields WndName and Object, each backed by a
/// static callback. Every callback reads its inputs from the Lua stack at L and returns how many
/// values it pushed. A .NET exception is turned into a Lua error through toluaL_exception, so it
/// never escapes into the native caller.
/// </summary>
public class DestroyWndDataWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(DestroyWndData), typeof(System.Object));
		L.RegFunction("New", _CreateDestroyWndData);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.RegVar("WndName", get_WndName, set_WndName);
		L.RegVar("Object", get_Object, set_Object);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateDestroyWndData(System.IntPtr L)
	{
		try
		{
			// The constructor accepts only an empty argument list, so DestroyWndData.New() builds
			// an instance, while a call such as New(x) gives count 1 and raises an error.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				DestroyWndData obj = new DestroyWndData();
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: DestroyWndData.New");
			}
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_WndName(System.IntPtr L)
	{
		// o is declared outside the try so the catch can tell a nil receiver, where o stays null,
		// from a failure after the object was read.
		object o = null;

		try
		{
			// Index 1 holds the receiver. If it is nil, the cast yields null and reading WndName
			// throws, which the catch reports as indexing a nil value.
			o = LuaInterface.ToLua.ToObject(L, 1);
			DestroyWndData obj = (DestroyWndData)o;
			string ret = obj.WndName;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index WndName on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_Object(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DestroyWndData obj = (DestroyWndData)o;
			UnityEngine.GameObject ret = obj.Object;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index Object on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_WndName(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DestroyWndData obj = (DestroyWndData)o;
			// Index 2 holds the assigned value. It goes through CheckString, so a value of the
			// wrong kind raises an error before the field changes.
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.WndName = arg0;
			// A setter pushes nothing, so it returns 0 results.
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index WndName on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_Object(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DestroyWndData obj = (DestroyWndData)o;
			// CheckUnityObject validates index 2 against GameObject before the cast, so a value of
			// another type errors instead of being stored.
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.GameObject));
			obj.Object = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index Object on a nil value" : e.Message);
		}
	}
}
