// Stand-in for tolua's LuaInterface, written on MoonSharp: the exception, callback attribute and
// wrapped-function delegate used by the generated *Wrap classes.
using System;

namespace LuaInterface
{
    /// <summary>
    /// A wrapped function: L names the running call (see LuaFrame), the result is how many values
    /// it pushed.
    /// </summary>
    public delegate int LuaCSFunction(IntPtr L);

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }

        public LuaException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Marks a method handed to native Lua under IL2CPP; only a marker here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t)
        {
        }
    }
}
