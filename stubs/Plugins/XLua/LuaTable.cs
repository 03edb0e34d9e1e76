// Stands in for XLua's LuaTable: a Lua table seen from C#, here a MoonSharp table. Get hands out a
// Lua function as the C# delegate type asked for; C# objects set into it are reachable from Lua.
using System;
using System.Linq;
using System.Linq.Expressions;
using MoonSharp.Interpreter;

namespace XLua
{
    public class LuaTable : IDisposable
    {
        internal readonly Table table;
        private readonly Script _script;

        internal LuaTable(Script script, Table table)
        {
            _script = script;
            this.table = table;
        }

        /// <summary>The value under key, as TValue: nil gives the default, a function the delegate calling it.</summary>
        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            DynValue v = table.Get(ToLua(key));
            if (v.IsNil())
                value = default(TValue);
            else if (typeof(Delegate).IsAssignableFrom(typeof(TValue)) && v.Type == DataType.Function)
                value = (TValue)(object)ToDelegate(typeof(TValue), v.Function);
            else
                value = (TValue)v.ToObject(typeof(TValue));
        }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            table.Set(ToLua(key), ToLua(value));
        }

        public void SetMetaTable(LuaTable metaTable)
        {
            table.MetaTable = metaTable.table;
        }

        /// <summary>XLua drops its reference to the Lua table here; a MoonSharp table goes with the .NET heap.</summary>
        public void Dispose()
        {
        }

        private DynValue ToLua(object value)
        {
            return value is LuaTable t ? DynValue.NewTable(t.table) : DynValue.FromObject(_script, value);
        }

        /// <summary>A delegate of the given type (returning nothing) that calls the Lua function with its arguments.</summary>
        internal static Delegate ToDelegate(Type delegateType, Closure function)
        {
            ParameterExpression[] parameters = delegateType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression arguments = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
            Expression call = Expression.Call(Expression.Constant(function), typeof(Closure).GetMethod("Call", new[] { typeof(object[]) }), arguments);
            return Expression.Lambda(delegateType, call, parameters).Compile();
        }
    }
}
