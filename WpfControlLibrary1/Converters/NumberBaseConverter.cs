using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Text.RegularExpressions;

namespace WpfControlLibrary1.Converters
{
    /// <summary>
    /// Shows numbers as hex text and reads hex text back, ignoring non-hex characters.
    /// </summary>
    public class NumberBaseConverter : System.Windows.Data.IValueConverter
    {
        public int Base { get; set; }
        public int Resolution { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string output = "0";

            if (targetType.Name == "String")
            {
                long longval = System.Convert.ToInt64(value);
                // Base is forced to 16 on every conversion, whatever was set.
                Base = 16;
                return System.Convert.ToString(longval, Base);
            }

            return output;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var str = value.ToString();
            var cleanText = "";

            if (str == string.Empty)
            {
                // Empty input is zero, as a ulong like every other result.
                return 0UL;
            }

            // Keeps only hex digit characters, so "0x1F" becomes "01F". A string with no hex
            // digits at all reads as zero, like empty input.
            Regex filter = new Regex("[0-9a-fA-F]");

            for (int i = 0; i < str.Length; i++)
            {
                string s = str[i].ToString();
                if (filter.IsMatch(s))
                {
                    cleanText = cleanText + str[i].ToString();
                }
            }

            return (cleanText == string.Empty) ? 0UL : ulong.Parse(cleanText, NumberStyles.HexNumber);
        }
    }
}
