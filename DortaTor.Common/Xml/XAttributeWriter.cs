/*
 * Writes values as attributes of an XElement, optionally skipping values equal to a default so
 * that the matching XAttributeReader overload reads them back as that default.
 */
#region Using Directives

using System;
using System.Xml.Linq;

#endregion

namespace DortaTor.Common.Xml
{
    public static class XAttributeWriter
    {
        #region Public Methods

        public static void WriteAttribute<T>(XElement element, XName name, T value, T defaultValue,
                                             Converter<T, string> converter)
        {
            // A value equal to the default writes nothing, so the attribute's absence stands for
            // the default.
            if (!value.Equals(defaultValue))
            {
                element.SetAttributeValue(name, converter(value));
            }

            return;
        }

        public static void WriteAttribute<T>(XElement element, XName name, T value, Converter<T, string> converter)
        {
            // SetAttributeValue removes the attribute when given null, so a converter that returns
            // null deletes it.
            element.SetAttributeValue(name, converter(value));

            return;
        }

        public static void WriteString(XElement element, XName name, string value, string defaultValue)
        {
            if (!value.Equals(defaultValue))
            {
                element.SetAttributeValue(name, value);
            }

            return;
        }

        public static void WriteString(XElement element, XName name, string value)
        {
            element.SetAttributeValue(name, value);

            return;
        }

        #endregion
    }
}
