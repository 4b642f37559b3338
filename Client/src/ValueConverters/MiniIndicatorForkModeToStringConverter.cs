/*
 * Uppercase counterpart of MainIndicatorForkModeToStringConverter: Static gives "MODE: STATIC" and
 * InMotion gives "MODE: IN-MOTION". A null value, a value of another type, Unparsable and any
 * unlisted enum value return "MODE: " alone.
 */
namespace Client.ValueConverters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Core.Enums;

    public class MiniIndicatorForkModeToStringConverter : IValueConverter
    {
        private const string MODE_HEADING = "MODE: ";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null
                || !(value is ForkliftMode))
            {
                return MODE_HEADING;
            }

            ForkliftMode mode = (ForkliftMode)value;

            switch (mode)
            {
                case ForkliftMode.Unparsable:
                    return MODE_HEADING;
                case ForkliftMode.Static:
                    return MODE_HEADING + "STATIC";
                case ForkliftMode.InMotion:
                    return MODE_HEADING + "IN-MOTION";
                default:
                    return MODE_HEADING;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so this converter works only from source to target.
            throw new NotSupportedException();
        }
    }
}
