using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MPO_Editor.Utils.Converters
{
    /// <summary>
    /// Конвертер bool to visibility for MVVM languages
    /// </summary>
    public class BoolToCollapsedVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Метод, выполняющий конвертацию данных
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (value != null) && (bool)value ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Метод, выполняющий обратную конвертацию данных
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
