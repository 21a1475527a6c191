using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Renvato.Windows
{
    /// <summary>
    ///     Receives boolean value from an external source and converts it
    ///     into a value the program understands i.e. visible & hidden.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class BoolToVisibilityConverter : IValueConverter
    {

        public BoolToVisibilityConverter()
        {
            SetTrueVisibility(Visibility.Visible);

            SetFalseVisibility(Visibility.Hidden);
        }

        private Visibility _trueValue;

        private Visibility _falseValue;

        public Visibility GetTrueVisibility()
        {
            return _trueValue;
        }

        public void SetTrueVisibility(Visibility value)
        {
            _trueValue = value;
        }

        public Visibility GetFalseVisibility()
        {
            return _falseValue;
        }

        public void SetFalseVisibility(Visibility value)
        {
            _falseValue = value;
        }

        /// <summary>
        ///     Converts boolean value true into Visible and false into hidden.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool))
            return null;

           return (bool)value ? GetTrueVisibility() : GetFalseVisibility();
        }

   

        /// <summary>
        ///     Converts Visible = true / hidden = false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Equals(value, GetTrueVisibility()))
           return true;

            if (Equals(value, GetFalseVisibility()))
            return false;

            return null;
        }
    }
}
