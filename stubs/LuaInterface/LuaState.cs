// Stand-in for tolua's LuaInterface, written on MoonSharp: the Lua state, class registration for
// the generated *Wrap classes, and the per-call frame that an IntPtr L names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Loaders;
using MoonSharp.Interpreter.Platforms;

namespace LuaInterface
{
    public class LuaState : IDisposable
    {
        private Script mScript = new Script(CoreModules.Preset_Complete);
        private readonly Dictionary<Type, ClassDesc> mClasses = new Dictionary<Type, ClassDesc>();
        private readonly ClassDesc mOpaque;
        private ClassDesc mCurrent;

        /// <summary>
        /// MoonSharp takes the UnityEngine stand-ins for Unity: it would print to nowhere, refuse
        /// io/os and log a failed Unity resource scan on start. Use the plain .NET platform and
        /// hide that log line.
        /// </summary>
        static LuaState()
        {
            TextWriter output = Console.Out;
            Console.SetOut(TextWriter.Null);
            try
            {
                Script.GlobalOptions.Platform = new StandardPlatformAccessor();
            }
            finally
            {
                Console.SetOut(output);
            }
        }

        public LuaState()
        {
            mScript.Options.ScriptLoader = new FileLoader();
            mOpaque = new ClassDesc(this, typeof(object), null);
        }

        public void AddSearchPath(string path)
        {
            LuaFileUtils.Instance.AddSearchPath(path);
        }

        /// <summary>
        /// Runs a file read through LuaFileUtils.Instance; a missing file or a Lua error throws
        /// LuaException.
        /// </summary>
        public void DoFile(string fileName)
        {
            byte[] bytes = LuaFileUtils.Instance.ReadFile(fileName);
            if (bytes == null)
            {
                throw new LuaException("cannot open " + fileName);
            }
            Run(() => Alive().DoString(Decode(bytes), null, fileName));
        }

        /// <summary>
        /// The global function name ("a.b" looks inside table a), or null.
        /// </summary>
        public LuaFunction GetFunction(string name)
        {
            DynValue v = DynValue.NewTable(Alive().Globals);
            foreach (string part in name.Split('.'))
            {
                v = v.Type == DataType.Table ? v.Table.Get(part) : DynValue.Nil;
            }
            return v.Type == DataType.Function || v.Type == DataType.ClrFunction ? new LuaFunction(this, v) : null;
        }

        /// <summary>
        /// tolua's Dispose closes the native Lua state; this stub only drops the MoonSharp script
        /// and the class table, so any later DoFile, GetFunction or EndClass, or any call of a
        /// LuaFunction taken from this state, throws LuaException from Alive.
        /// </summary>
        public void Dispose()
        {
            mScript = null;
            mClasses.Clear();
        }

        /// <summary>
        /// Starts registering t; EndClass publishes its functions as the global table t.Name.
        /// </summary>
        public void BeginClass(Type t, Type baseType)
        {
            // In tolua a class is registered inside BeginModule and EndModule, and EndClass puts
            // it into the current module; this stub has no modules and always publishes a global
            // named t.Name, replacing any global of that name.
            mCurrent = new ClassDesc(this, t, baseType);
            mClasses[t] = mCurrent;
        }

        public void RegFunction(string name, LuaCSFunction fn)
        {
            mCurrent.Funcs[name] = DynValue.NewCallback((ctx, args) => Invoke(fn, args.GetArray(0)), name);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            mCurrent.Vars[name] = new LuaCSFunction[] { get, set };
        }

        /// <summary>
        /// Only registered functions go into the published table; vars added with RegVar are
        /// reached only through ClassDesc on instances, unlike tolua, where static vars are also
        /// read and written through the class table.
        /// </summary>
        public void EndClass()
        {
            Table table = new Table(Alive());
            foreach (KeyValuePair<string, DynValue> kv in mCurrent.Funcs)
            {
                table.Set(kv.Key, kv.Value);
            }
            mScript.Globals.Set(mCurrent.Type.Name, DynValue.NewTable(table));
            mCurrent = null;
        }

        internal Script Alive()
        {
            if (mScript == null)
            {
                throw new LuaException("LuaState is disposed");
            }
            return mScript;
        }

        internal DynValue Run(Func<DynValue> body)
        {
            try
            {
                return body();
            }
            catch (InterpreterException e)
            {
                throw new LuaException(e.DecoratedMessage ?? e.Message, e);
            }
        }

        /// <summary>
        /// Runs fn on a frame holding args; its pushed values are returned, a recorded error is
        /// raised as a Lua error.
        /// </summary>
        internal DynValue Invoke(LuaCSFunction fn, IList<DynValue> args)
        {
            LuaFrame frame = new LuaFrame(this, args);
            GCHandle handle = GCHandle.Alloc(frame);
            try
            {
                fn(GCHandle.ToIntPtr(handle));
            }
            catch (InterpreterException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ScriptRuntimeException(e.Message);
            }
            finally
            {
                handle.Free();
            }
            if (frame.Error != null)
            {
                throw new ScriptRuntimeException(frame.Error);
            }
            return DynValue.NewTuple(frame.Results.ToArray());
        }

        internal DynValue ToLuaValue(object o)
        {
            if (o == null)
            {
                return DynValue.Nil;
            }
            if (o is DynValue || o is string || o is bool)
            {
                return DynValue.FromObject(Alive(), o);
            }
            if (o is LuaBaseRef)
            {
                return ((LuaBaseRef)o).Value ?? DynValue.Nil;
            }
            if (o is UnityEngine.Vector3)
            {
                UnityEngine.Vector3 v = (UnityEngine.Vector3)o;
                Table t = new Table(Alive());
                t.Set("x", DynValue.NewNumber(v.x));
                t.Set("y", DynValue.NewNumber(v.y));
                t.Set("z", DynValue.NewNumber(v.z));
                return DynValue.NewTable(t);
            }
            IConvertible c = o as IConvertible;
            if (c != null && c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.Decimal)
            {
                return DynValue.NewNumber(c.ToDouble(null));
            }
            return UserData.Create(o, Find(o.GetType()) ?? mOpaque);
        }

        internal object ToObject(DynValue v)
        {
            switch (v == null ? DataType.Nil : v.Type)
            {
                case DataType.Number: return v.Number;
                case DataType.String: return v.String;
                case DataType.Boolean: return v.Boolean;
                case DataType.Table: return new LuaTable(this, v);
                case DataType.Function:
                case DataType.ClrFunction: return new LuaFunction(this, v);
                case DataType.UserData: return v.UserData.Object;
                case DataType.Tuple: return v.Tuple.Length > 0 ? ToObject(v.Tuple[0]) : null;
                default: return null;
            }
        }

        internal object[] ToObjects(DynValue v)
        {
            DynValue[] values = v.Type == DataType.Tuple ? v.Tuple : v.Type == DataType.Void ? new DynValue[0] : new[] { v };
            return Array.ConvertAll(values, ToObject);
        }

        private ClassDesc Find(Type t)
        {
            ClassDesc desc = null;
            for (; t != null && !mClasses.TryGetValue(t, out desc); t = t.BaseType)
            {
            }
            return desc;
        }

        private static string Decode(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        }

        /// <summary>
        /// Userdata of a registered class (or, with no members, of any other object): registered
        /// vars read and write through their wrapped getters and setters, registered functions are
        /// methods and metamethods; members of the registered base class are looked up too.
        /// </summary>
        private sealed class ClassDesc : IUserDataDescriptor
        {
            internal readonly Dictionary<string, DynValue> Funcs = new Dictionary<string, DynValue>();
            internal readonly Dictionary<string, LuaCSFunction[]> Vars = new Dictionary<string, LuaCSFunction[]>();
            private readonly LuaState mState;
            private readonly Type mBaseType;

            public ClassDesc(LuaState state, Type t, Type baseType)
            {
                mState = state;
                Type = t;
                mBaseType = baseType;
            }

            public string Name { get { return Type.Name; } }
            public Type Type { get; private set; }

            private ClassDesc Base { get { return mBaseType == null || mBaseType == Type ? null : mState.Find(mBaseType); } }

            public DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing)
            {
                string key = index.Type == DataType.String ? index.String : null;
                for (ClassDesc d = this; d != null && key != null; d = d.Base)
                {
                    LuaCSFunction[] var;
                    DynValue fn;
                    if (d.Vars.TryGetValue(key, out var) && var[0] != null)
                    {
                        return mState.Invoke(var[0], new[] { UserData.Create(obj, this) }).ToScalar();
                    }
                    if (d.Funcs.TryGetValue(key, out fn))
                    {
                        return fn;
                    }
                }
                return null;
            }

            public bool SetIndex(Script script, object obj, DynValue index, DynValue value, bool isDirectIndexing)
            {
                string key = index.Type == DataType.String ? index.String : null;
                for (ClassDesc d = this; d != null && key != null; d = d.Base)
                {
                    LuaCSFunction[] var;
                    if (d.Vars.TryGetValue(key, out var) && var[1] != null)
                    {
                        mState.Invoke(var[1], new[] { UserData.Create(obj, this), value });
                        return true;
                    }
                }
                return false;
            }

            public DynValue MetaIndex(Script script, object obj, string metaname)
            {
                DynValue fn = null;
                for (ClassDesc d = this; d != null && !d.Funcs.TryGetValue(metaname, out fn); d = d.Base)
                {
                }
                return fn;
            }

            public string AsString(object obj)
            {
                return obj == null ? "nil" : obj.ToString();
            }

            public bool IsTypeCompatible(Type type, object obj)
            {
                return obj != null && type.IsInstanceOfType(obj);
            }
        }

        /// <summary>
        /// Lets require, dofile and loadfile read through LuaFileUtils.Instance.
        /// </summary>
        private sealed class FileLoader : IScriptLoader
        {
            public object LoadFile(string file, Table globalContext)
            {
                byte[] bytes = LuaFileUtils.Instance.ReadFile(file);
                if (bytes == null)
                {
                    throw new ScriptRuntimeException("cannot open " + file);
                }
                return Decode(bytes);
            }

            public string ResolveFileName(string filename, Table globalContext)
            {
                return filename;
            }

            public string ResolveModuleName(string modname, Table globalContext)
            {
                string file = (modname.EndsWith(".lua") ? modname.Substring(0, modname.Length - 4) : modname).Replace('.', '/');
                return LuaFileUtils.Instance.ReadFile(file) != null ? file : null;
            }
        }
    }

    /// <summary>
    /// One running call of a wrapped function: its arguments, what it pushes and any error it
    /// records. The IntPtr L handed to the function is a GCHandle of this frame.
    /// </summary>
    internal sealed class LuaFrame
    {
        internal readonly LuaState State;
        internal readonly IList<DynValue> Args;
        internal readonly List<DynValue> Results = new List<DynValue>();
        internal string Error;

        internal LuaFrame(LuaState state, IList<DynValue> args)
        {
            State = state;
            Args = args;
        }

        internal static LuaFrame Of(IntPtr L)
        {
            LuaFrame frame = L == IntPtr.Zero ? null : GCHandle.FromIntPtr(L).Target as LuaFrame;
            if (frame == null)
            {
                throw new LuaException("no running Lua call");
            }
            return frame;
        }

        internal DynValue Arg(int pos)
        {
            return pos >= 1 && pos <= Args.Count ? Args[pos - 1] : DynValue.Nil;
        }

        internal void Push(object o)
        {
            Results.Add(State.ToLuaValue(o));
        }
    }
}
