/*
 * Tags enum fields with a description string and converts between enum values and descriptions by
 * reflection, FindEnumValue reading each enum name's text through FromMember.
 */
using System;
using System.Globalization;

namespace EVTADOR.Communications
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class EnumDescriptionAttribute : Attribute
	{
		public EnumDescriptionAttribute(string description)
		{
			Description = description;
		}

		public string Description { get; set; } = "";

		public static object FindEnumValue(string newValue, Type enumType)
		{
			object ret = null;
			string[] raterEnumNames = Enum.GetNames(enumType);

			foreach (string name in raterEnumNames)
			{
				object enumValue = Enum.Parse(enumType, name, true);
				string abbrev = FromMember(enumValue);

				// Matching ignores case under the invariant culture; the first name from
				// Enum.GetNames wins, and null comes back when nothing matches.
				if (string.Compare(abbrev, newValue, true, CultureInfo.InvariantCulture) == 0)
				{
					ret = enumValue;
					break;
				}
			}

			return ret;
		}

		public static string FromMember(object o)
		{
			// Reads the first description attribute on the field named by the value's ToString
			// text.
			return (o.GetType().GetMember(o.ToString())[0].GetCustomAttributes(typeof(EnumDescriptionAttribute), false)[0] as EnumDescriptionAttribute).Description;
		}

		public static string FromType(object o)
		{
			return ((EnumDescriptionAttribute)o.GetType().GetCustomAttributes(typeof(EnumDescriptionAttribute), false)[0]).Description;
		}
	}
}
