/*
 * Attaches a text description to enum fields and maps between enum values and those descriptions
 * by reflection.
 */
using System;
using System.Globalization;

namespace Core.Communications
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumDescriptionAttribute : Attribute
    {
        private string _description = "";

        public EnumDescriptionAttribute(string description)
        {
            _description = description;
        }

        /// <summary>
        /// Checks the members in name order and returns the first whose description matches
        /// newValue, ignoring case under the invariant culture, or null when none matches. Every
        /// member must carry the attribute, because FromMember indexes [0] and throws otherwise.
        /// </summary>
        public static object FindEnumValue(string newValue, Type enumType)
        {
            object retVal = null;
            string[] estecsTypes = enumType.GetEnumNames();
            foreach (string s in estecsTypes)
            {
                object type = Enum.Parse(enumType, s, true);
                int res = string.Compare(FromMember(type), newValue, true, CultureInfo.InvariantCulture);
                if (res == 0)
                {
                    retVal = type;
                    break;
                }
            }
            return retVal;
        }

        public static string FromMember(object o)
        {
            // Looks up the field named by the value's ToString, so the value must be a single
            // named member.
            return ((EnumDescriptionAttribute)o.GetType().GetMember(o.ToString())[0].GetCustomAttributes(typeof(EnumDescriptionAttribute), false)[0]).Description;
        }
        public static string FromType(object o)
        {
            return ((EnumDescriptionAttribute)o.GetType().GetCustomAttributes(typeof(EnumDescriptionAttribute), false)[0]).Description;
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
}
