/*
 * Creates plug-in instances by reflection. One way loads an assembly file and calls the type's
 * parameterless constructor. The other has the current AppDomain build a named type from an
 * assembly name with constructor arguments. Both report every failure as an ArgumentException
 * naming the assembly and class, with the cause kept as the inner exception.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace NormeRex.PlugIns
{
    public class PlugInFactory
	{
        public PlugInFactory()
        {
        }

        public static I LoadAndCreatePlugIn<I> (string assemblyFilePath, string className) where I: class
		{
			try
			{
				var assemblyLib = Assembly.LoadFrom (assemblyFilePath);
				// GetType returns null for an unknown class name, which makes CreateInstance
				// throw, and the catch below wraps that.
				var plugInAssigned = assemblyLib.GetType (className);

				// The 'as' cast yields null when the type does not implement I, and the check
				// below turns that into an InvalidOperationException that is wrapped too.
				var plugin = Activator.CreateInstance (plugInAssigned) as I;

				if (plugin == null)
				{
                    	throw new InvalidOperationException("Unable to cast the plugin instance " + className + " to the given type " + typeof (I).Name + ".");
				}

			    return plugin;
            }
			catch (Exception e)
			{
                throw new ArgumentException("Could not create PlugIn " + assemblyFilePath + " " + className, e);
			}
		}

        public static I CreatePlugIn<I> (string assembly, string className, params object[] args) where I: class
        {
            try
            {
                // The constructor is chosen to match args, and the class name is matched ignoring
                // case.
                var dynamicType = AppDomain.CurrentDomain.CreateInstance (assembly, className, true,
                                                         BindingFlags.CreateInstance, null, args,
                                                         CultureInfo.CurrentCulture, null);
                return (I) dynamicType.Unwrap();
            }
            catch (Exception e)
            {
                throw new ArgumentException("Could not create PlugIn " + assembly + " " + className, e);
            }
        }
    }
}
