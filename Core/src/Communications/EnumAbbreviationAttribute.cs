/*
 * Lets enum members carry a short text and converts in both directions. FromMember reads a
 * member's text by reflection on its field, and FindEnumValue maps a text back to the first member
 * whose text matches it, ignoring case.
 */
namespace Core.Communications
{
    using System;
    using System.Globalization;
    using System.Reflection;

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumAbbreviationAttribute : Attribute
    {
        /// <summary>
        /// Starts empty, but the constructor overwrites it, and it is null if null is passed.
        /// </summary>
        private string _abbreviation = string.Empty;

        public string Abbreviation
        {
            get => _abbreviation;
            set => _abbreviation = value;
        }

        public EnumAbbreviationAttribute(string abbreviation)
        {
            _abbreviation = abbreviation;
        }

        /// <summary>
        /// Walks the enum names in declaration order, parses each back to a value and compares that
        /// value's abbreviation with newValue using an invariant, case-insensitive compare. The
        /// first match wins, so "sc" and "SC" find the same member. If nothing matches, the method
        /// returns null. Every member must carry the attribute, because FromMember throws on a
        /// member that lacks it.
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
        /// Looks up the member named by o.ToString() and takes its first attribute of this kind. A
        /// value with no single name, such as a combined flags value, finds no member, and the [0]
        /// index then throws IndexOutOfRangeException.
        /// </summary>
        public static string FromMember(object o)
        {
            return ((EnumAbbreviationAttribute)o.GetType().GetMember(o.ToString())[0]
                .GetCustomAttributes(typeof(EnumAbbreviationAttribute), false)[0]).Abbreviation;
        }

        /// <summary>
        /// Reads the attribute from the runtime type of o rather than from one of its members.
        /// Throws IndexOutOfRangeException when that type carries none.
        /// </summary>
        public static string FromType(object o)
        {
            return ((EnumAbbreviationAttribute)o.GetType()
                .GetCustomAttributes(typeof(EnumAbbreviationAttribute), false)[0]).Abbreviation;
        }
    }
}
