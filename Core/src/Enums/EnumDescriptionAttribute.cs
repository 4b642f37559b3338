/*
 * Attaches readable text to enum fields and converts between a member and that text. The reverse
 * lookup walks every member through FromMember and stops at the first case-insensitive match.
 */
namespace Core.Enums
{
    using System;
    using System.Globalization;
    using System.Reflection;

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumDescriptionAttribute : Attribute
    {
        public string Description { get; set; } = string.Empty;

        public EnumDescriptionAttribute(string description)
        {
            Description = description;
        }

        /// <summary>
        /// Names are visited in declaration order and parsed back into boxed values. The first one
        /// whose description equals newValue, ignoring case under the invariant culture, is
        /// returned, and null is returned if none matches. One undecorated member makes the whole
        /// search throw once it is reached.
        /// </summary>
        public static object FindEnumValue(String newValue, Type enumType)
        {
            object returnValue = null;
            String[] names = Enum.GetNames(enumType);
            foreach (String name in names)
            {
                Object enumValue = Enum.Parse(enumType, name, true);
                if (string.Compare(FromMember(enumValue), newValue, true, CultureInfo.InvariantCulture) == 0)
                {
                    returnValue = enumValue;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Reflects on the field named by o.ToString(). Without the attribute, or for an unnamed
        /// combined value, indexing [0] throws IndexOutOfRangeException.
        /// </summary>
        public static string FromMember(object o)
        {
            return ((EnumDescriptionAttribute)o.GetType().GetMember(o.ToString())[0]
                .GetCustomAttributes(typeof(EnumDescriptionAttribute), false)[0]).Description;
        }

        /// <summary>
        /// Uses the attribute on the type of o itself and throws IndexOutOfRangeException when
        /// there is none.
        /// </summary>
        public static string FromType(object o)
        {
            return ((EnumDescriptionAttribute)o.GetType().GetCustomAttributes(typeof(EnumDescriptionAttribute), false)[0]).Description;
        }
    }
}
