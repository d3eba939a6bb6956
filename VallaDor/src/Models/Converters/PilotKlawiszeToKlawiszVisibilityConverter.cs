/*
 * Decides whether the key numbered by the ConverterParameter string ("1" to "4") is shown for a
 * given PilotKlawiszeEnum value. The count of visible keys is one for _1, two for _2, three for
 * _3l and _3g, and four for _4l and _4g. Lookup is a nested switch, first on the enum member and
 * then on the parameter string. Any input that matches no case ends at the final Hidden.
 */
using System;
using System.Windows;
using System.Windows.Data;
namespace VallaDor.Models.Converters
{
    public class PilotKlawiszeToKlawiszVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Missing input shows the element rather than hiding it: a null value or a null
            // parameter returns Visible before any cast is tried.
            if (value == null)
                return Visibility.Visible;

            if (parameter == null)
                return Visibility.Visible;

            // Unboxed without a type check, as in the margin converters. A non-string parameter
            // also throws at the string casts below.
            PilotKlawiszeEnum type = (PilotKlawiszeEnum)value;
            switch (type)
            {
                case PilotKlawiszeEnum._1:
                    switch ((string)parameter)
                    {
                        case "1": return Visibility.Visible;
                        case "2": return Visibility.Hidden;
                        case "3": return Visibility.Hidden;
                        case "4": return Visibility.Hidden;
                    }
                    // The break leaves the outer switch, so a parameter such as "5" falls through
                    // to the Hidden return at the end.
                    break;
                case PilotKlawiszeEnum._2:
                    switch ((string)parameter)
                    {
                        case "1": return Visibility.Visible;
                        case "2": return Visibility.Visible;
                        case "3": return Visibility.Hidden;
                        case "4": return Visibility.Hidden;
                    }
                    break;
                case PilotKlawiszeEnum._3l:
                    switch ((string)parameter)
                    {
                        case "1": return Visibility.Visible;
                        case "2": return Visibility.Visible;
                        case "3": return Visibility.Visible;
                        case "4": return Visibility.Hidden;
                    }
                    break;
                case PilotKlawiszeEnum._3g:
                    switch ((string)parameter)
                    {
                        case "1": return Visibility.Visible;
                        case "2": return Visibility.Visible;
                        case "3": return Visibility.Visible;
                        case "4": return Visibility.Hidden;
                    }
                    break;
                case PilotKlawiszeEnum._4l:
                    switch ((string)parameter)
                    {
                        case "1": return Visibility.Visible;
                        case "2": return Visibility.Visible;
                        case "3": return Visibility.Visible;
                        case "4": return Visibility.Visible;
                    }
                    break;
                case PilotKlawiszeEnum._4g:
                    switch ((string)parameter)
                    {
                        case "1": return Visibility.Visible;
                        case "2": return Visibility.Visible;
                        case "3": return Visibility.Visible;
                        case "4": return Visibility.Visible;
                    }
                    break;
            }

            // Reached for unmatched parameter strings and for enum members outside the switch. For
            // example, _2 with "7" matches no inner case, breaks out and returns here. Hidden
            // keeps the element's layout space, unlike Collapsed.
            return Visibility.Hidden;
        }

        /// <summary>
        /// Always throws, so this converter only works in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
            => throw new NotImplementedException();
    }
}
