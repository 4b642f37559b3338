/*
 * Turns a ForkliftMode into the main indicator's label: the "Mode: " heading followed by "Static"
 * or "In-motion". A null value, a value of another type, Unparsable and any unlisted enum value
 * all give the bare heading. For example, InMotion gives "Mode: In-motion", and a string gives
 * "Mode: ".
 */
namespace Client.ValueConverters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Core.Enums;

    public class MainIndicatorForkModeToStringConverter : IValueConverter
    {
        private const string MODE_HEADING = "Mode: ";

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
                    return MODE_HEADING + "Static";
                case ForkliftMode.InMotion:
                    return MODE_HEADING + "In-motion";
                default:
                    return MODE_HEADING;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so a binding that pushes a value back through this
            // converter throws.
            throw new NotSupportedException();
        }
    }
}
