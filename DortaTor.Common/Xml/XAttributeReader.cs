/*
 * Reads attributes of an XElement either as optional values with a fallback or as required values
 * that throw when absent.
 */
#region Using Directives

using System;
using System.Xml.Linq;

#endregion

namespace DortaTor.Common.Xml
{
    public static class XAttributeReader
    {
        #region Public Methods

        public static T ReadAttribute<T>(XElement element,
                                         XName name,
                                         Converter<string, T> converter,
                                         T defaultValue)
        {
            XAttribute attr = element.Attribute(name);

            // The converter runs only for a present attribute, so the default is returned as
            // given; an empty attribute counts as present.
            return attr == null ? defaultValue
                                : converter(attr.Value);
        }

        public static T ReadAttribute<T>(XElement element, XName name, Converter<string, T> converter)
        {
            XAttribute attr = element.Attribute(name);

            if (attr != null)
            {
                return converter(attr.Value);
            }
            else
            {
                // The message includes the element's XML text and the attribute name.
                throw new ArgumentException(String.Format(@"""{0}"" element does not contain attribute ""{1}"".", element,
                                                          name));
            }
        }

        public static string ReadString(XElement element, XName name, string defaultValue)
        {
            XAttribute attr = element.Attribute(name);

            return attr == null ? defaultValue
                                : attr.Value;
        }

        public static string ReadString(XElement element, XName name)
        {
            XAttribute attr = element.Attribute(name);

            if (attr != null)
            {
                return attr.Value;
            }
            else
            {
                throw new ArgumentException(String.Format(@"""{0}"" element does not contain attribute ""{1}"".", element,
                                                          name));
            }
        }


        #endregion
    }
}
