/*
 * WPF binding converter that turns a string or URI value into a BitmapImage fully loaded at
 * EndInit, so the source is not held open afterwards. Null, empty text or any load error gives
 * null, and conversion back always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace SelvaVia
{
    public class UriToCachedImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                try
                {
                    var bi = new BitmapImage();
                    bi.BeginInit();
                    // The text must form an absolute URI; a relative path throws here and the
                    // catch turns it into null.
                    bi.UriSource = new Uri(value.ToString());
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.EndInit();
                    return bi;
                }
                catch { }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Two way conversion is not supported.");
        }
    }
}
