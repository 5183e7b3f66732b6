using System;
using System.Reflection;
using System.Runtime.Remoting;
namespace MisNet
{
    /// <summary>
    /// Creates plug-in instances by reflection. Every load or creation failure is rethrown as
    /// ArgumentException with the original as the inner exception.
    /// </summary>
    class PlugInFactory
    {
        /// <summary>
        /// Loads an assembly from file and creates an instance of the named class
        /// </summary>
        public static T LoadAndCreatePlugIn<T>(string assemblyFilePath, string className) where T : class
        {
            try
            {
                // LoadFrom loads from a path, so the plug-in can live outside the application's
                // probing folders.
                var pluginAssembly = Assembly.LoadFrom(assemblyFilePath);
                // The class name must be namespace-qualified. A missing type gives null, which
                // surfaces as the wrapped exception.
                var type = pluginAssembly.GetType(className);
                // The type needs a public parameterless constructor. If it does not implement T,
                // null is returned instead of an exception.
                return Activator.CreateInstance(type) as T;
            }
            catch (Exception ex)
            {
                throw new ArgumentException(string.Format("Could not create PlugIn {0} {1}", assemblyFilePath, className), ex);
            }
        }

        /// <summary>
        /// Creates an instance of the class housed in the named assembly
        /// and returns the unwrapped reference
        /// </summary>
        public static T CreatePlugIn<T>(string assembly, string className) where T : class
        {
            try
            {
                // This loads by assembly display name rather than by path.
                ObjectHandle objectHandle = Activator.CreateInstance(
                      assembly, // Name of the assembly we want to load
                      className);
                return CreatePlugIn<T>(objectHandle);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(string.Format("Could not create PlugIn {0} {1}", assembly, className), ex);
            }
        }

        private static T CreatePlugIn<T>(ObjectHandle objectHandle) where T : class
        {
            // Unwrap the new object ...
            object ourWrapper = objectHandle.Unwrap();

            // A hard cast, so a type that does not implement T throws InvalidCastException.
            T ourReference = (T)ourWrapper;

            return ourReference;
        }
         
    }
}
