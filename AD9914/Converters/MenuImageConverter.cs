/*
 * Turns a bitmap bound from a menu item into a 16 by 16 pixel Image for use as its icon,
 * optionally drawn in a greyed disabled style chosen through the converter parameter. Only the
 * forward direction works, so bindings through it must be one-way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AD9914.Converters
{
    public class MenuImageConverter : IValueConverter
    {
        [Flags]
        public enum ImageState { Normal = 0, Disabled = 1 }

        #region IValueConverter members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapSource bitmapImage = value as BitmapSource;
            Image image = new Image();

            if (parameter == null)
                image.Source = bitmapImage;
            else
            {
                // The parameter text is parsed as an ImageState name or number, so "Disabled" or
                // "1" selects the greyed look; text matching neither makes Enum.Parse throw.
                ImageState state = (ImageState)Enum.Parse(typeof(ImageState), parameter.ToString());
                switch (state)
                {
                    case ImageState.Disabled :
                    {
                        // Gray32Float carries no alpha channel, so the original bitmap is
                        // reapplied as an opacity mask to keep its transparent areas see-through,
                        // and opacity 0.5 dims the result further.
                        image.Source = new FormatConvertedBitmap(bitmapImage, PixelFormats.Gray32Float, null, 0);
                        image.OpacityMask = new ImageBrush(bitmapImage);
                        image.Opacity = 0.5;
                        break;
                    }
                    default :
                    {
                        image.Source = bitmapImage;

                        break;
                    }
                }
            }

            image.Width = 16;
            image.Height = 16;
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
        {
            throw new NotSupportedException();
        }
        #endregion IValueConverter members
    }
}
