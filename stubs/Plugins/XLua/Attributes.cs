// Stands in for XLua's code-generation attributes: the Hotfix and LuaCallCSharp marks and their
// flags. They only mark types for XLua's generator; the stand-in generates nothing.
using System;

namespace XLua
{
    [Flags]
    public enum HotfixFlag
    {
        Stateless = 0
    }

    public enum GenFlag
    {
        No = 0
    }

    public class HotfixAttribute : Attribute
    {
        public HotfixFlag Flag { get; }

        public HotfixAttribute(HotfixFlag e = HotfixFlag.Stateless)
        {
            Flag = e;
        }
    }

    public class LuaCallCSharpAttribute : Attribute
    {
        public GenFlag Flag { get; }

        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
            Flag = flag;
        }
    }
}
