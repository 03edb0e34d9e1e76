// Stands in for XLua's LuaEnv: a Lua state, here a MoonSharp script. Lua's require asks the loaders
// added with AddLoader, in the order they were added, for the module's bytes. As in XLua, Lua
// reaches the C# objects handed to it by reflection.
using System.Collections.Generic;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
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
            MoonSharp.Interpreter.UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
            _script = new Script();
            Global = new LuaTable(_script, _script.Globals);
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
