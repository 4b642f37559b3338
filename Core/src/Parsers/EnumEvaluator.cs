/*
 * Maps a text token to a member of enum T by comparing it, ignoring case, with each member's parse
 * string from EnumParseValueAttribute, falling back to a caller-given default.
 */
using System;
using Core.Enums;

namespace Core.Parsers
{
    public class EnumEvaluator<T> : IEnumEvaluator<T> where T : struct, IConvertible
    {
        public EnumEvaluator()
        {
            // Generic constraints here cannot require an enum, so the check happens at
            // construction.
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }
        }

        public T ParseEnum(string message, T unparsable)
        {
            if (string.IsNullOrEmpty(message))
            {
                return unparsable;
            }

            // The first match in Enum.GetValues order wins; empty input or no match returns the
            // unparsable argument.
            foreach (var parseMember in Enum.GetValues(typeof(T)))
            {
                var parseValue = EnumParseValueAttribute.FromMember(parseMember);
                if (!IsMessageOfMinimumLength(message, parseValue))
                {
                    continue;
                }

                if (parseValue.ToLower().Equals(message.ToLower()))
                {
                    return (T) parseMember;
                }
            }

            return unparsable;
        }

        private bool IsMessageOfMinimumLength(string message, string parseValue)
        {
            return message.Length >= parseValue.Length;
        }
    }
}
