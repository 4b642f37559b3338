/*
 * Tags enum fields with an abbreviation and converts between enum values and abbreviations by
 * reflection: FindEnumValue tries each enum name, reading its text through FromMember.
 */
using System;
using System.Globalization;

namespace EVTADOR.Communications
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class EnumAbbreviationAttribute : Attribute
	{
		public EnumAbbreviationAttribute(string abbreviation)
		{
			Abbreviation = abbreviation;
		}

		public string Abbreviation { get; set; } = "";

		public static object FindEnumValue(string newValue, Type enumType)
		{
			object ret = null;
			string[] raterEnumNames = Enum.GetNames(enumType);

			foreach (string name in raterEnumNames)
			{
				object enumValue = Enum.Parse(enumType, name, true);
				string abbrev = FromMember(enumValue);

				// The match ignores case under the invariant culture; the first name from
				// Enum.GetNames wins, and null is returned if none match.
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
			// Looks up the field named by the value's ToString text and reads its first attribute.
			return (o.GetType().GetMember(o.ToString())[0].GetCustomAttributes(typeof(EnumAbbreviationAttribute), false)[0] as EnumAbbreviationAttribute).Abbreviation;
		}

		public static string FromType(object o)
		{
			return ((EnumAbbreviationAttribute)o.GetType().GetCustomAttributes(typeof(EnumAbbreviationAttribute), false)[0]).Abbreviation;
		}
	}
}
