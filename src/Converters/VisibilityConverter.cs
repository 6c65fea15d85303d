/*
 * Provides four XAML value converters that turn a bound value into a Visibility or an opacity by
 * treating it as present or absent. A value counts as present when it is non-null, a non-empty
 * collection or string, a non-zero number or enum, or true. VisibilityConverter and
 * VisibilityAlphaConverter show or brighten present values, while InvisibilityConverter and
 * InvisibilityAlphaConverter do the opposite. 0.6 is the dimmed opacity throughout.
 */
using System;
using System.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace PerfectTube.Converters
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            // ICollection covers arrays and most list types, and an empty one collapses. Strings
            // are not ICollection and fall to their own check below.
            if (value is ICollection)
            {
                return ((ICollection)value).Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }

            // These enum checks must come before the general Enum branch, where Multiple would
            // merely count as non-zero. Here only Multiple (or Enabled) is Visible, so Single or
            // Extended also collapse.
            if (value is SelectionMode)
            {
                return (SelectionMode)value == SelectionMode.Multiple ? Visibility.Visible : Visibility.Collapsed;
            }

            if (value is ListViewSelectionMode)
            {
                return (ListViewSelectionMode)value == ListViewSelectionMode.Multiple ? Visibility.Visible : Visibility.Collapsed;
            }

            if (value is ListViewReorderMode)
            {
                return (ListViewReorderMode)value == ListViewReorderMode.Enabled ? Visibility.Visible : Visibility.Collapsed;
            }

            if (value is int)
            {
                return ((int)value) != 0 ? Visibility.Visible : Visibility.Collapsed;
            }

            if (value is long)
            {
                return ((long)value) != 0 ? Visibility.Visible : Visibility.Collapsed;
            }

            if (value is double)
            {
                return ((double)value) != 0d ? Visibility.Visible : Visibility.Collapsed;
            }

            if (value is string)
            {
                return string.IsNullOrEmpty((string)value) ? Visibility.Collapsed : Visibility.Visible; 
            }

            // Unboxing to int succeeds only for enums whose underlying type is int, and the zero
            // member collapses.
            if(value is Enum)
            {
                // any enum
                return ((int)value) == 0 ? Visibility.Collapsed : Visibility.Visible;
            }

            // assume object
            var val = value is bool ? (bool)value : value != null;
            // value is non-null by this point, so a bool shows its own state and any other
            // unmatched object is Visible.
            return val ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only Visible maps back to true, and Collapsed gives false.
            return (Visibility)value == Visibility.Visible; 
        }
    }

    /// <summary>
    /// Unlike VisibilityConverter, it has no long, double or selection-mode branches, so such
    /// values reach the final bool cast.
    /// </summary>
    public class VisibilityAlphaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if(value == null)
            {
                return 0.6d;
            }

            if (value is ICollection)
            {
                return ((value as ICollection).Count > 0) ? 1d : 0.6d;
            }

            if(value is int)
            {
                return (((int)value) != 0) ? 1d : 0.6d;
            }
            else if(value is string)
            {
                return !string.IsNullOrEmpty((string)value) ? 1d : 0.6d;
            }

            if (value is Enum)
            {
                // any enum
                return ((int)value) != 0 ? 1d : 0.6d;
            }

            // Anything not matched above is unboxed as bool, so a value of another type throws
            // InvalidCastException here.
            return ((bool)value) ? 1d : 0.6d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only exactly 1 maps back to true, so 0.6 or any other opacity gives false.
            return (double)value == 1d; 
        }
    }

    /// <summary>
    /// Null, an empty collection or string, a zero int or false give Visible. There is no enum
    /// branch, so an enum falls to the bool cast at the end.
    /// </summary>
    public class InvisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
            {
                return Visibility.Visible;
            }

            if (value is ICollection)
            {
                return ((value as ICollection).Count == 0) ? Visibility.Visible : Visibility.Collapsed;
            }

            if(value is int)
            {
                return ((int)value) == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            else if(value is string)
            {
                return string.IsNullOrEmpty((string)value) ? Visibility.Visible : Visibility.Collapsed;
            }

            return !(bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Any value other than Visible maps back to true, the inverse of
            // VisibilityConverter.ConvertBack.
            return (Visibility)value != Visibility.Visible; 
        }
    }

    /// <summary>
    /// Full opacity marks the absent case here. For example, an empty list gives 1, and a list with
    /// three items gives 0.6.
    /// </summary>
    public class InvisibilityAlphaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
            {
                return 1d;
            }

            if (value is ICollection)
            {
                return ((value as ICollection).Count == 0) ? 1d : 0.6d;
            }

            if(value is int)
            {
                return (((int)value) == 0) ? 1d : 0.6d;
            }
            else if(value is string)
            {
                return string.IsNullOrEmpty((string)value) ? 1d : 0.6d;
            }

            return (!(bool)value) ? 1d : 0.6d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Any opacity other than exactly 1 maps back to true.
            return (double)value != 1d; 
        }
    }
}
