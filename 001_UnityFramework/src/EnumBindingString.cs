using System;
using System.Reflection;
using UnityFramework;

namespace UnityFramework
{
    /// <summary>
    /// Binds a string to an enum member; ToBindString reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumBindingString : Attribute
    {
        public string BindingString { get; private set; }

        public EnumBindingString(string bindingString)
        {
            BindingString = bindingString;
        }
    }
}

public static class EnumBindingStringExtension
{
    /// <summary>
    /// The member's bound string, or its name when it has none.
    /// </summary>
    public static string ToBindString(this Enum value)
    {
        FieldInfo field = value.GetType().GetField(value.ToString());
        if (field != null)
        {
            EnumBindingString attribute = (EnumBindingString)Attribute.GetCustomAttribute(field, typeof(EnumBindingString));
            if (attribute != null)
                return attribute.BindingString;
        }
        return value.ToString();
    }
}
