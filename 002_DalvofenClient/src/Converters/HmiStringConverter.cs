/*
 * One-way converter that turns raw values into display labels, chosen by the converter parameter.
 */
using System;
using System.Windows.Data;

namespace Dalvofen.Client.Converters
{
    class HmiStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With the parameter "Mode", the value's string form is looked up among seven codes,
            // so "51" gives "SMART". An unlisted code such as "5" falls through, and the original
            // value is returned unchanged.
            if (parameter.ToString() == "Mode")
            {
                switch (value.ToString())
                {
                    case "0":
                        return "OFF";
                    case "1":
                        return "ECO";
                    case "2":
                        return "NORMAL";
                    case "3":
                        return "SPORT";
                    case "4":
                        return "TURBO";
                    case "51":
                        return "SMART";
                    case "34":
                        return "WALK";
                }
            }

            // With "OnOff", only a bool is translated: false becomes OFF and true becomes ON. Any
            // other parameter or value type passes through unchanged.
            if (parameter.ToString() == "OnOff" && value is bool)
            {
                if (!(bool)value)
                {
                    return "OFF";
                }

                return "ON";
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
