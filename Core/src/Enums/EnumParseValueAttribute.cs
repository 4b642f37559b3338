/*
 * Maps enum fields to the text expected when parsing input, and back. Unlike the sibling
 * attributes this class is not sealed, so derived attributes can exist. Lookup from text tries
 * members in declaration order via FromMember.
 */
namespace Core.Enums
{
    using System;
    using System.Globalization;
    using System.Reflection;

    [AttributeUsage(AttributeTargets.Field)]
    public class EnumParseValueAttribute : Attribute
    {
        public string ParseValue { get; set; } = string.Empty;

        public EnumParseValueAttribute(string parseValue)
        {
            ParseValue = parseValue;
        }

        /// <summary>
        /// Returns the first member whose parse value equals newValue, compared case-insensitively
        /// under the invariant culture, or null if none does. Every member reached before a match
        /// must carry the attribute, or FromMember throws.
        /// </summary>
        public static object FindEnumValue(String newValue, Type enumType)
        {
            object returnValue = null;
            String[] names = Enum.GetNames(enumType);
            foreach (String name in names)
            {
                object enumValue = Enum.Parse(enumType, name, true);
                if (string.Compare(FromMember(enumValue), newValue, true, CultureInfo.InvariantCulture) == 0)
                {
                    returnValue = enumValue;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Finds the field named by o.ToString() and reads its first attribute of this kind.
        /// IndexOutOfRangeException follows when either lookup comes back empty.
        /// </summary>
        public static string FromMember(object o)
        {
            return ((EnumParseValueAttribute)o.GetType().GetMember(o.ToString())[0]
                .GetCustomAttributes(typeof(EnumParseValueAttribute), false)[0]).ParseValue;
        }

        /// <summary>
        /// Reads the attribute from the type of o and throws IndexOutOfRangeException if it is
        /// absent.
        /// </summary>
        public static string FromType(object o)
        {
            return ((EnumParseValueAttribute)o.GetType().GetCustomAttributes(typeof(EnumParseValueAttribute), false)[0]).ParseValue;
        }
    }
}
