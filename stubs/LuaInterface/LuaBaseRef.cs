// Stand-in for tolua's LuaInterface, written on MoonSharp: C# handles on Lua functions and tables.
using System;
using MoonSharp.Interpreter;

namespace LuaInterface
{
    public class LuaBaseRef : IDisposable
    {
        internal LuaState State;
        internal DynValue Value;

        internal LuaBaseRef(LuaState state, DynValue value)
        {
            State = state;
            Value = value;
        }

        public virtual void Dispose()
        {
            State = null;
            Value = null;
        }

        internal LuaState Alive()
        {
            if (State == null || Value == null)
            {
                throw new LuaException(GetType().Name + " is disposed");
            }
            return State;
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        internal LuaFunction(LuaState state, DynValue value) : base(state, value)
        {
        }

        /// <summary>
        /// Calls the function with args converted to Lua; returns its results converted to C#, or
        /// null when it returned nothing. A Lua error throws LuaException.
        /// </summary>
        public object[] Call(params object[] args)
        {
            LuaState state = Alive();
            DynValue[] luaArgs = new DynValue[args == null ? 0 : args.Length];
            for (int i = 0; i < luaArgs.Length; i++)
            {
                luaArgs[i] = state.ToLuaValue(args[i]);
            }
            DynValue fn = Value;
            object[] results = state.ToObjects(state.Run(() => state.Alive().Call(fn, luaArgs)));
            return results.Length == 0 ? null : results;
        }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(LuaState state, DynValue value) : base(state, value)
        {
        }

        /// <summary>
        /// The array part, 1..n, converted to C#.
        /// </summary>
        public object[] ToArray()
        {
            LuaState state = Alive();
            Table table = Value.Table;
            object[] items = new object[table.Length];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = state.ToObject(table.Get(i + 1));
            }
            return items;
        }
    }
}
