using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DortaTor.Common {
    /// <summary>
    /// Provides Type finding functionality.
    /// </summary>
    public static class TypeFinder {
        /// <summary>
        /// Directory referenced when loading assemblies.
        /// </summary>
        private static String _defaultDirectory;

        /// <summary>
        /// Static constructor.
        /// </summary>
        static TypeFinder() {
            // Load default directory
            _defaultDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        /// <summary>
        /// Gets/Sets the Default Directory referenced when accessing assemblies with non-absolute paths.
        /// </summary>
        public static String DefaultDirectory {
            get {
                // Return value
                return _defaultDirectory;
            }
            set {
                // Set value
                _defaultDirectory = value;
            }
        }

        /// <summary>
        /// Gets the types derived from the given base type in the indicated assembly.
        /// </summary>
        /// <param name="assembly">Assembly to search.</param>
        /// <param name="baseType">Base type of derivatives.</param>
        /// <returns>The types derived from the given type in the given assembly.</returns>
        public static Type[] GetDerivedTypes(Assembly assembly, Type baseType) {
            List<Type> derivs = new List<Type>();

            //Iterate through type in the assembly
            foreach (Type type in assembly.GetTypes()) {
                //Determine if the type is derived from the given type
                if (baseType.IsAssignableFrom(type) && !type.IsAbstract) {
                    derivs.Add(type);
                }
            }

            return derivs.ToArray();
        }

        /// <summary>
        /// Gets a type from an assembly file by type name.
        /// </summary>
        /// <param name="assemblyFile">Absolute path of assembly file.</param>
        /// <param name="typeName">Name of the type.</param>
        /// <returns>Type corresponding with the type name, in the indicated assembly file.</returns>
        public static Type GetType(string assemblyFile, string typeName) {
            // Save current directory
            String original = Environment.CurrentDirectory;

            // Switch current directory to default
            Environment.CurrentDirectory = _defaultDirectory;

            Type target;
            try {
                // Load assembly and get type
                target = Assembly.LoadFrom(assemblyFile).GetType(typeName);
            }
            finally {
                // Load original directory
                Environment.CurrentDirectory = original;
            }

            return target;
        }

        /// <summary>
        /// Gets a type from an assembly file given a namespace and short name.
        /// </summary>
        /// <param name="assemblyFile">Absolute path of assembly file.</param>
        /// <param name="nameSpace">Namespace of the type.</param>
        /// <param name="shortName">Short name of type.</param>
        /// <returns>Type corresponding with the namespace and short name, in the indicated assembly file.</returns>
        public static Type GetType(string assemblyFile, string nameSpace, string shortName) {
            // Form type name and call other GetType
            String typeName = String.Format("{0}.{1}", nameSpace, shortName);
            return GetType(assemblyFile, typeName);
        }
    }
}
