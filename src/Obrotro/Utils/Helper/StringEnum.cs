using System;
using System.Reflection;

namespace Obrotro.Utils.Helper
{
    /// <summary>
    /// The text an enum member carries in its StringValue attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public static class StringEnum
    {
        /// <summary>
        /// Throws ArgumentException for a value that is no member with a StringValue attribute.
        /// </summary>
        public static string GetStringValue(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            StringValueAttribute attribute = field?.GetCustomAttribute<StringValueAttribute>();
            if (attribute == null)
            {
                throw new ArgumentException($"{value} has no string value", nameof(value));
            }
            return attribute.Value;
        }
    }
}
