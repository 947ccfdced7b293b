/*
 * WPF value converter between Visibility and bool. Inverted chooses the direction Convert takes,
 * and ConvertBack does the reverse, while Not flips the boolean side in both directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Plugin.App.UI.Converters
{
    public class VisToBoolConverter : IValueConverter
    {
        public bool Inverted { get; set; }
        public bool Not { get; set; }

        /// <summary>
        /// Only Visible counts as true, so Hidden and Collapsed both give false before Not is
        /// applied; with Not set, Visible gives false. Any input that is not a Visibility yields
        /// UnsetValue.
        /// </summary>
        private object VisibilityToBool(object value)
        {
            if (value is Visibility visibility)
            {
                bool isVisible = visibility == Visibility.Visible;
                return isVisible ^ Not;
            }
            return DependencyProperty.UnsetValue;
        }

        private object BoolToVisibility(object value)
        {
            if (value is bool isVisible)
            {
                return isVisible ^ Not ? Visibility.Visible : Visibility.Collapsed;
            }
            return DependencyProperty.UnsetValue;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Inverted) return BoolToVisibility(value);
            return VisibilityToBool(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Inverted) return VisibilityToBool(value);
            return BoolToVisibility(value);
        }
    }
}
