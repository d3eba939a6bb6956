using System;
using System.Windows.Data;

namespace VallaDor.Models.Converters
{
    /// <summary>
    /// RadioButton.IsChecked for one value of an enum: ConverterParameter names the value ("Bistabilny").
    /// Checking the button sets that value; unchecking changes nothing, the other button sets its own.
    /// </summary>
    public class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null && value.ToString() == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
