/*
 * Attaches a short text to enum fields and resolves in both directions by reflection.
 * FindEnumValue tries each member in declaration order through FromMember until one's text equals
 * the input, ignoring case.
 */
namespace Core.Enums
{
    using System;
    using System.Globalization;
    using System.Reflection;

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumAbbreviationAttribute : Attribute
    {
        public string Abbreviation { get; set; } = string.Empty;

        public EnumAbbreviationAttribute(string abbreviation)
        {
            Abbreviation = abbreviation;
        }

        /// <summary>
        /// The member is found by its ToString name. A member without the attribute, or a value
        /// with no single name, makes the [0] index throw IndexOutOfRangeException.
        /// </summary>
        public static string FromMember(object o)
        {
            return ((EnumAbbreviationAttribute)o.GetType().GetMember(o.ToString())[0]
                .GetCustomAttributes(typeof(EnumAbbreviationAttribute), false)[0]).Abbreviation;
        }

        /// <summary>
        /// Reads from the type of o, not from a member, and throws IndexOutOfRangeException if the
        /// type has no such attribute.
        /// </summary>
        public static string FromType(object o)
        {
            return ((EnumAbbreviationAttribute)o.GetType()
                .GetCustomAttributes(typeof(EnumAbbreviationAttribute), false)[0]).Abbreviation;
        }

        /// <summary>
        /// Returns the first member whose abbreviation matches newValue under an invariant,
        /// case-insensitive compare, or null when none matches. Parsing each name back gives a
        /// boxed value of enumType, which FromMember needs.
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
    }
}
