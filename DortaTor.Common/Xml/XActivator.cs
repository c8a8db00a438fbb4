/*
 * Creates objects from XML by treating each element's local name as a type name, resolving it
 * through TypeFinder with the element's Assembly and Namespace attributes, and passing the given
 * arguments to that type's constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DortaTor.Common.Xml
{
    public static class XActivator
    {
        public static List<T> CreateInstanceList<T>(XElement elem)
        {
            // Builds one instance per child element, passing that child as the single constructor
            // argument, so listed types need a constructor taking an XElement, as WebResource has.
            return new List<T>(elem.Elements().Select(objElem => CreateInstance<T>(objElem, objElem)));
        }

        public static T CreateInstance<T>(XElement elem, params object[] args)
        {
            string sTypeName = elem.Name.LocalName;
            string sTypeAssembly = (string)elem.Attribute("Assembly");
            string sTypeNamespace = (string)elem.Attribute("Namespace");

            // Both attributes are required; a missing one throws ArgumentNullException naming that
            // attribute before any type lookup.
            if (sTypeAssembly == null)
            {
                throw new ArgumentNullException("Assembly", String.Format(@"Error loading type {0}. ""Assembly"" attribute " +
                                                              "not defined.", sTypeName));
            }

            if (sTypeNamespace == null)
            {
                throw new ArgumentNullException("Namespace", String.Format(@"Error loading type {0}. ""Namespace"" attribute " +
                                                              "not defined.", sTypeName));
            }

            Type tObject = TypeFinder.GetType(sTypeAssembly, sTypeNamespace, sTypeName);

            // A null from TypeFinder is reported as InvalidOperationException naming the
            // namespace, type and assembly.
            if (tObject != null)
            {
                // Activator picks the constructor matching args, and no match throws
                // MissingMethodException; the cast throws InvalidCastException if the type is not
                // a T.
                return (T)Activator.CreateInstance(tObject, args);
            }
            else
            {
                throw new InvalidOperationException(String.Format(@"Error loading type {0}.{1} of assembly {2}. Check " +
                                                                  "element name, and \"Assembly\" and " +
                                                                  "\"Namespace\" attributes.", sTypeNamespace,
                                                                  sTypeName, sTypeAssembly));
            }
        }
    }
}
