/*
 * Two one-way WPF binding converters: one turns a value whose text parses as a boolean into
 * Visible or Collapsed, and the other turns a relative file name into a BitmapImage under the
 * application folder. Only Convert is implemented in either.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using VideoEditor.Bll.Common;

namespace VideoEditor.Bll.Common
{
    public sealed class BoolToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is read through its text, so both the bool true and the string "true" give
            // Visible, and anything that does not parse gives Collapsed. A null value throws at
            // ToString.
            bool isTrue = false;
            bool.TryParse(value.ToString(), out isTrue);
            if (isTrue)
            {
                return Visibility.Visible;
            }
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            throw new NotImplementedException();
        }
    }

    public sealed class StringToImg : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For the value img\a.png the URI is AppPath followed by \img\a.png, so the image is
            // resolved against the working directory.
            return new BitmapImage(new Uri(PathUtils.AppPath + "\\" + value.ToString()));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
