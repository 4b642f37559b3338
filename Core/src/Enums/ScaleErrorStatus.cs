using Core.Common;

namespace Core.Enums
{
    public enum ScaleErrorStatus
    {
        [EnumDescription("Unparsable")] [EnumAbbreviation("")] [EnumParseValue("")] Unparsable,
        [EnumDescription("No Error")] [EnumAbbreviation(" ")] [EnumParseValue(" ")] NoError,
        [EnumDescription("Invalid")] [EnumAbbreviation("I")] [EnumParseValue("I")] Invalid,
        [EnumDescription("Underload")] [EnumAbbreviation("U")] [EnumParseValue("U")] Underload,
        [EnumDescription("Overload")] [EnumAbbreviation("O")] [EnumParseValue("O")] Overload,
        [EnumDescription("Angle Condition")] [EnumAbbreviation("A")] [EnumParseValue("A")] AngleCondition,
        /// <summary>
        /// Gyro motion uses S, which keeps M free for the motion codes in other enums.
        /// </summary>
        [EnumDescription("Gyro Motion")] [EnumAbbreviation("S")] [EnumParseValue("S")] GyroMotion,
        [EnumDescription("Initial Zero")] [EnumAbbreviation("Z")] [EnumParseValue("Z")] InitialZero,
        [EnumDescription("Not Initialized")] [EnumAbbreviation("N")] [EnumParseValue("N")] NotInitialized
    }
}
