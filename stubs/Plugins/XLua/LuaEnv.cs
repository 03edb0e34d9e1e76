// Stands in for XLua's LuaEnv: a Lua state, here a MoonSharp script. Lua's require asks the loaders
// added with AddLoader, in the order they were added, for the module's bytes. As in XLua, Lua
// reaches the C# objects handed to it by reflection, names C# types as CS.<namespace>.<type>, and a
// Lua function given where C# takes a delegate becomes that delegate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Interop.RegistrationPolicies;
using MoonSharp.Interpreter.Loaders;
using UnityEngine;

namespace XLua
{
    public class LuaEnv
    {
        /// <summary>Gives the bytes of the Lua file for a module name, or null; may rewrite the name to the file's path.</summary>
        public delegate byte[] CustomLoader(ref string filepath);

        private readonly List<CustomLoader> _loaders = new List<CustomLoader>();
        private readonly Script _script;

        /// <summary>The Lua globals.</summary>
        public LuaTable Global { get; }

        public LuaEnv()
        {
            MoonSharp.Interpreter.UserData.RegistrationPolicy = new DelegatePolicy();
            _script = new Script();
            Global = new LuaTable(_script, _script.Globals);
            _script.Globals["CS"] = Namespace("");
            _script.Options.ScriptLoader = new LoaderBridge(this);
            // As XLua's print: to the log.
            _script.Options.DebugPrint = s => Debug.Log("LUA: " + s);
        }

        public void AddLoader(CustomLoader loader)
        {
            _loaders.Add(loader);
        }

        public LuaTable NewTable()
        {
            return new LuaTable(_script, new Table(_script));
        }

        /// <summary>Runs the Lua chunk, with env as its globals when given, and returns its results.</summary>
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            DynValue result = _script.DoString(chunk, env?.table, chunkName);
            if (result.Type == DataType.Void) return new object[0];
            if (result.Type != DataType.Tuple) return new object[] { result.ToObject() };
            object[] values = new object[result.Tuple.Length];
            for (int i = 0; i < values.Length; i++) values[i] = result.Tuple[i].ToObject();
            return values;
        }

        /// <summary>XLua frees the Lua references C# dropped here; MoonSharp's values live on the .NET heap, so there is nothing to free.</summary>
        public void Tick()
        {
        }

        /// <summary>XLua runs Lua's full collection here; MoonSharp's values are collected with the .NET heap.</summary>
        public void FullGc()
        {
        }

        /// <summary>A namespace of CS: its types and namespaces, found by name when Lua first asks.</summary>
        private Table Namespace(string prefix)
        {
            Table space = new Table(_script);
            space.MetaTable = new Table(_script);
            space.MetaTable["__index"] = DynValue.NewCallback((context, args) =>
            {
                string name = prefix + args[1].String;
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
                DynValue value = type != null ? MoonSharp.Interpreter.UserData.CreateStatic(type) : DynValue.NewTable(Namespace(name + "."));
                args[0].Table.Set(args[1], value);
                return value;
            });
            return space;
        }

        /// <summary>
        /// MoonSharp converts a Lua function only to the delegate types it was told of: each C# type
        /// Lua meets tells it the delegate types (returning nothing) of its fields, properties and
        /// parameters.
        /// </summary>
        private sealed class DelegatePolicy : IRegistrationPolicy
        {
            private static readonly IRegistrationPolicy _automatic = InteropRegistrationPolicy.Automatic;
            private static readonly HashSet<Type> _known = new HashSet<Type>();

            public IUserDataDescriptor HandleRegistration(IUserDataDescriptor newDescriptor, IUserDataDescriptor oldDescriptor)
            {
                if (newDescriptor != null)
                {
                    const BindingFlags members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
                    Type type = newDescriptor.Type;
                    IEnumerable<Type> used = type.GetFields(members).Select(f => f.FieldType)
                        .Concat(type.GetProperties(members).Select(p => p.PropertyType))
                        .Concat(type.GetMethods(members).SelectMany(m => m.GetParameters()).Select(p => p.ParameterType));
                    IEnumerable<Type> delegates = used.Where(t => t.IsSubclassOf(typeof(MulticastDelegate)) && !t.ContainsGenericParameters
                        && t.GetMethod("Invoke").ReturnType == typeof(void));
                    foreach (Type d in delegates)
                    {
                        if (_known.Add(d))
                            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function, d, v => LuaTable.ToDelegate(d, v.Function));
                    }
                }
                return _automatic.HandleRegistration(newDescriptor, oldDescriptor);
            }

            public bool AllowTypeAutoRegistration(Type type)
            {
                return _automatic.AllowTypeAutoRegistration(type);
            }
        }

        private byte[] Load(ref string filepath)
        {
            foreach (CustomLoader loader in _loaders)
            {
                string path = filepath;
                byte[] bytes = loader(ref path);
                if (bytes != null)
                {
                    filepath = path;
                    return bytes;
                }
            }
            return null;
        }

        /// <summary>MoonSharp's script loader that hands require and dofile to the custom loaders.</summary>
        private sealed class LoaderBridge : IScriptLoader
        {
            private readonly LuaEnv _env;
            private readonly Dictionary<string, byte[]> _found = new Dictionary<string, byte[]>();

            public LoaderBridge(LuaEnv env)
            {
                _env = env;
            }

            /// <summary>The file name of a module that a loader has, or null for "module not found".</summary>
            public string ResolveModuleName(string modname, Table globalContext)
            {
                string path = modname;
                byte[] bytes = _env.Load(ref path);
                if (bytes == null) return null;
                _found[path] = bytes;
                return path;
            }

            public string ResolveFileName(string filename, Table globalContext)
            {
                return filename;
            }

            public object LoadFile(string file, Table globalContext)
            {
                if (_found.Remove(file, out byte[] bytes)) return bytes;
                string path = file;
                bytes = _env.Load(ref path);
                if (bytes == null) throw new ScriptRuntimeException("cannot open " + file);
                return bytes;
            }
        }
    }
}
