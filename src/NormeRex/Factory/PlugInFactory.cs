namespace NormeRex.Factory
{
	using System;
	using System.Reflection;
	
	using NormeRex.PlugIns;
using System.Runtime.Remoting;
using System.Globalization;

	/// <summary>
	/// Creates PlugIns from Strings.
	/// </summary>
	[Serializable]
	public class PlugInFactory : IPlugInFactory
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PlugInFactory"/> class.
		/// </summary>
		public PlugInFactory()
		{
		}
		/// <summary>
		/// Loads and creates plug in.
		/// </summary>
		/// <typeparam name="T">The type of the PlugIn.</typeparam>
		/// <param name="assemblyFilePath">The assembly file path.</param>
		/// <param name="className">Name of the class.</param>
		/// <param name="args">The args.</param>
		/// <returns></returns>
		public T LoadAndCreatePlugIn<T>(string assemblyFilePath, string className, params object[] args) where T : class
		{
			// Any failure while loading the file, finding the type, running its constructor or
			// casting is rethrown as ArgumentException, with the original as the inner exception.
			try
			{
				// The assembly is loaded by path into the current domain. The true argument makes
				// className case-insensitive. The args must match a constructor's parameters, or
				// creation fails.
				ObjectHandle assemblyInstance = Activator.CreateInstanceFrom(assemblyFilePath, className, true, BindingFlags.CreateInstance, null, args, CultureInfo.CurrentCulture,null);

				return ProcessPlugInCreation<T>(assemblyInstance);
			}
			catch (Exception e)
			{
				throw new ArgumentException("Could not create PlugIn " + assemblyFilePath + " " + className, e);
			}
		}
		/// <summary>
		/// Creates the plug in.
		/// </summary>
		/// <typeparam name="T">The type of the PlugIn.</typeparam>
		/// <param name="assemblyName">Name of the assembly.</param>
		/// <param name="className">Name of the class.</param>
		/// <param name="args">The args.</param>
		/// <returns></returns>
		public T CreatePlugIn<T>(string assemblyName, string className, params object[] args) where T : class
		{
			try
			{
				// assemblyName is resolved by the loader, not as a file path, and className is
				// matched case-insensitively.
				ObjectHandle assemblyInstance = Activator.CreateInstance(assemblyName, className, true, BindingFlags.CreateInstance, null, args, CultureInfo.CurrentCulture, null);

				return ProcessPlugInCreation<T>(assemblyInstance);
			}
			catch (Exception e)
			{
				throw new ArgumentException("Could not create PlugIn " + assemblyName + " " + className, e);
			}
		}

		/// <summary>
		/// Creates the plug in.
		/// </summary>
		/// <typeparam name="T">The type of the PlugIn.</typeparam>
		/// <param name="assembly">The assembly.</param>
		/// <param name="className">Name of the class.</param>
		/// <param name="args">The args.</param>
		/// <returns></returns>
		public T CreatePlugIn<T>(Assembly assembly, string className, params object[] args) where T : class
		{
			try
			{
				// This overload matches className case-sensitively. It returns null when the type
				// is not found, and the cast then yields null rather than throwing. A wrong type
				// throws InvalidCastException, which is wrapped below.
				return (T)assembly.CreateInstance(className, default(bool), BindingFlags.CreateInstance, null, args, CultureInfo.CurrentCulture, null);
			}
			catch (Exception e)
			{
				throw new ArgumentException("Could not create PlugIn " + assembly.GetName().Name + " " + className, e);
			}
		}

		/// <summary>
		/// The handle is unwrapped in the current domain, so the object's type must be resolvable
		/// here.
		/// </summary>
		private TPlugIn ProcessPlugInCreation<TPlugIn>(IObjectHandle assemblyInstance) where TPlugIn : class
		{
			object plugIn = assemblyInstance.Unwrap();

			// Throw if the instance is of the wrong type.
			TPlugIn soughtPlugInType = plugIn as TPlugIn;
			// A wrong type becomes null through the "as" cast. The error message names both the
			// actual type and the requested type.
			if (soughtPlugInType == null)
			{
				throw new InvalidOperationException(
				"Unable to cast the plugin instance "
				+ String.Format("{0} ", plugIn.GetType())
				+ "to the given type "
				+ typeof(TPlugIn).Name
				+ ".");
			}

			return soughtPlugInType;
		}
	}
}
