/*
 * Maps a PilotKlawiszeEnum value and a key-number string passed as the binding's
 * ConverterParameter to a WPF Thickness used as a margin. Two classes do this, each with its own
 * offset table but the same keys and fallbacks. Each Convert unboxes the value, chooses the outer
 * case by enum member and then the inner case by parameter string. A string that matches no inner
 * case gives a zero Thickness. Neither converter can convert back, so both only work in one-way
 * bindings.
 */
using System;
using System.Windows.Data;

namespace VallaDor.Models.Converters
{
    /// <summary>
    /// Holds no fields, so one instance can serve as a shared XAML resource for any number of
    /// bindings.
    /// </summary>
    public class PilotKlawiszeToKlawiszMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value returns the boxed integer 0, not a Thickness. Any enum member not
            // listed in the switch below also returns 0.
            if (value == null)
                return 0;

            // The value is unboxed straight to PilotKlawiszeEnum with no type check, so a bound
            // value of an unrelated type throws InvalidCastException here.
            PilotKlawiszeEnum type = (PilotKlawiszeEnum) value;
            switch (type)
            {
                case PilotKlawiszeEnum._1:
                    // The parameter is cast, not parsed. A non-string parameter throws, while a
                    // null one matches no case and falls through to the zero Thickness.
                    switch ((string)parameter)
                    {
                        case "1": return new System.Windows.Thickness(0, 65, 0, 0);
                    }
                    return new System.Windows.Thickness(0, 0, 0, 0);
                case PilotKlawiszeEnum._2:
                    switch ((string)parameter)
                    {
                        case "1": return new System.Windows.Thickness(0, 65, 0, 0);
                        case "2": return new System.Windows.Thickness(0, 140, 0, 0);
                    }
                    return new System.Windows.Thickness(0, 0, 0, 0);
                case PilotKlawiszeEnum._3l:
                    switch ((string)parameter)
                    {
                        case "1": return new System.Windows.Thickness(0, 35, 0, 0);
                        case "2": return new System.Windows.Thickness(0, 147.5, 0, 0);
                        case "3": return new System.Windows.Thickness(0, 260, 0, 0);
                    }
                    return new System.Windows.Thickness(0, 0, 0, 0);
                case PilotKlawiszeEnum._3g:
                    switch ((string)parameter)
                    {
                        // Thickness takes left, top, right and bottom in that order. So _3g with
                        // parameter "2" gives Thickness(80, 35, 0, 0): a left margin of 80 and a
                        // top margin of 35. Parameter "4" matches nothing for _3g and gives all
                        // zeros.
                        case "1": return new System.Windows.Thickness(-80, 35, 0, 0);
                        case "2": return new System.Windows.Thickness(80, 35, 0, 0);
                        case "3": return new System.Windows.Thickness(0, 100, 0, 0);
                    }
                    return new System.Windows.Thickness(0, 0, 0, 0);
                case PilotKlawiszeEnum._4l:
                    switch ((string)parameter)
                    {
                        case "1": return new System.Windows.Thickness(0, 35, 0, 0);
                        case "2": return new System.Windows.Thickness(0, 110, 0, 0);
                        case "3": return new System.Windows.Thickness(0, 185, 0, 0);
                        case "4": return new System.Windows.Thickness(0, 260, 0, 0);
                    }
                    return new System.Windows.Thickness(0, 0, 0, 0);
                case PilotKlawiszeEnum._4g:
                    switch ((string)parameter)
                    {
                        // The four _4g keys pair up by left offset (-80 or 80) and by top offset
                        // (165 or 230), so each key gets its own combination of the two.
                        case "1": return new System.Windows.Thickness(-80, 165, 0, 0);
                        case "2": return new System.Windows.Thickness(80, 165, 0, 0);
                        case "3": return new System.Windows.Thickness(-80, 230, 0, 0);
                        case "4": return new System.Windows.Thickness(80, 230, 0, 0);
                    }
                    return new System.Windows.Thickness(0, 0, 0, 0);
                default: return 0;
            }
        }

        /// <summary>
        /// Always throws, so a TwoWay or OneWayToSource binding that uses this converter fails as
        /// soon as the target pushes a value back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
            => throw new NotImplementedException();
    }

    /// <summary>
    /// Same enum cases, parameter keys and fallbacks as PilotKlawiszeToKlawiszMarginConverter, but
    /// with its own table in which every offset is smaller in magnitude than the matching entry
    /// there. For example, _3l with "3" gives a top of 49 here against 260 in the other class.
    /// </summary>
    public class miniPilotKlawiszeToKlawiszMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return 0;

            // Unboxing and parameter casts work exactly as in the class above, so the same
            // InvalidCastException cases and null fallbacks apply.
            PilotKlawiszeEnum type = (PilotKlawiszeEnum)value;
            switch (type)
            {
                case PilotKlawiszeEnum._1:
                    switch ((string)parameter)
                    {
                        case "1": return new System.Windows.Thickness(0, 12, 0, 0);
                    }
                    return new System.Windows.Thickness(0, 0, 0, 0);
                case PilotKlawiszeEnum._2:
                    switch ((string)parameter)
                    {
                        case "1": return new System.Windows.Thickness(0, 12, 0, 0);
                        case "2": return new System.Windows.Thickness(0, 26, 0, 0);
                    }
                    return new System.Windows.Thickness(0, 0, 0, 0);
                case PilotKlawiszeEnum._3l:
                    switch ((string)parameter)
                    {
                        case "1": return new System.Windows.Thickness(0, 7, 0, 0);
                        case "2": return new System.Windows.Thickness(0, 28, 0, 0);
                        case "3": return new System.Windows.Thickness(0, 49, 0, 0);
                    }
                    return new System.Windows.Thickness(0, 0, 0, 0);
                case PilotKlawiszeEnum._3g:
                    switch ((string)parameter)
                    {
                        // As in the larger table, _3g keys "1" and "2" differ only in the sign of
                        // the left offset (-15 versus 15) and share a top of 6.
                        case "1": return new System.Windows.Thickness(-15, 6, 0, 0);
                        case "2": return new System.Windows.Thickness(15, 6, 0, 0);
                        case "3": return new System.Windows.Thickness(0, 18, 0, 0);
                    }
                    return new System.Windows.Thickness(0, 0, 0, 0);
                case PilotKlawiszeEnum._4l:
                    switch ((string)parameter)
                    {
                        case "1": return new System.Windows.Thickness(0, 6, 0, 0);
                        case "2": return new System.Windows.Thickness(0, 20, 0, 0);
                        case "3": return new System.Windows.Thickness(0, 34, 0, 0);
                        case "4": return new System.Windows.Thickness(0, 48, 0, 0);
                    }
                    return new System.Windows.Thickness(0, 0, 0, 0);
                case PilotKlawiszeEnum._4g:
                    switch ((string)parameter)
                    {
                        case "1": return new System.Windows.Thickness(-15, 31, 0, 0);
                        case "2": return new System.Windows.Thickness(15, 31, 0, 0);
                        case "3": return new System.Windows.Thickness(-15, 43, 0, 0);
                        case "4": return new System.Windows.Thickness(15, 43, 0, 0);
                    }
                    return new System.Windows.Thickness(0, 0, 0, 0);
                default: return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
            => throw new NotImplementedException();
    }
}
