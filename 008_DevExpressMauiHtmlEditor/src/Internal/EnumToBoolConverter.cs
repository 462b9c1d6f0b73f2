using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.HtmlEditor.Internal {
    /// <summary>
    /// Checks a toggle when the bound value equals the parameter. A toggle's own command does the
    /// change, so nothing is written back.
    /// </summary>
    public class EnumToBoolConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return Binding.DoNothing;
        }
    }
}
