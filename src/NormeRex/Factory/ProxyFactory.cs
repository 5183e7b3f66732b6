using NormeRex.PlugIns.Logging;

namespace NormeRex.Factory
{
	using System;
	using System.IO;
	using System.Reflection;
	using NormeRex.PlugIns;
	using Shared;

	/// <summary>
	///     Creates <see cref="MarshalByRefObject" /> elements in a seperate
	///     <see cref="AppDomain" />.
	/// </summary>
	/// <remarks>
	///     The generic types that are managed by this application - must inherit from
	///     <see cref="MarshalByRefObject" />.
	///     Do not use this code as a template for building PlugIns!
	/// </remarks>
	public class ProxyFactory : MarshalByRefObject, IProxyFactory
	{
	
	
		/// <summary>
		///     Initializes a new instance of the <see cref="ProxyFactory" /> class.
		/// </summary>
		/// <param name="log">
		///     The log interface on which to send messages for a failure in creation or
		///     a warning on a type of proxy that may run slow due to serialization.
		/// </param>
		public ProxyFactory(ILog log)
		{
			if (log == null)
			{
				throw new ArgumentNullException("log");
			}
			this.Log = log;
		}
	
		private ILog Log { get; set; }
	
		/// <summary>
		///     Creates an instance of the specified type.
		/// </summary>
		/// <typeparam name="TProxy">
		///     The proxy type to create.  This type must derive from
		///     <see cref="MarshalByRefObject" />.
		/// </typeparam>
		/// <param name="name">
		///     The name of the instance to create.  If the name is null, a unique name will
		///     be automatically created.
		/// </param>
		/// <param name="cctorArgs">The constructor arguments to use for the creation of the type.</param>
		/// <returns>The created proxy instance.</returns>
		public IProxy<TProxy> Create<TProxy>(string name, params object[] cctorArgs) where TProxy : MarshalByRefObject
		{
			// The new domain copies this domain's setup, so it probes the same base directory and
			// configuration.
			AppDomain domain = this.CreateDomain<TProxy>(name, AppDomain.CurrentDomain.SetupInformation);
	
			// Must run after the domain is created and before the instance is created inside it.
			this.RestrictPermissions(domain);
	
			return this.CreateInstance<TProxy>(cctorArgs, domain);
		}

		private void RestrictPermissions(AppDomain domain)
		{
			// Calling back into this instance from the new domain needs ProxyFactory's assembly to
			// load there. This works because ProxyFactory is a MarshalByRefObject.
			domain.DoCallBack(new CrossAppDomainDelegate(this.EmptyCallback));
		}

		private void EmptyCallback()
		{
		}
	
		/// <summary>
		///     Creates an instance of the specified type.
		/// </summary>
		/// <typeparam name="TProxy">
		///     The proxy type to create.  This type must derive from
		///     <see cref="MarshalByRefObject" />.
		/// </typeparam>
		/// <param name="name">
		///     The name of the instance to create.  If the name is null, a unique name will
		///     be automatically created.
		/// </param>
		/// <param name="cctorArgs">The constructor arguments to use for the creation of the type.</param>
		/// <returns>The created proxy instance.</returns>
		public IProxy<TProxy> CreateEmpty<TProxy>(string name, params object[] cctorArgs) where TProxy : MarshalByRefObject
		{
			// A default AppDomainSetup has no base directory copied from this domain, so assembly
			// probing in the new domain can differ from Create.
			AppDomain domain = this.CreateDomain<TProxy>(name, new AppDomainSetup());
	
			return this.CreateInstance<TProxy>(cctorArgs, domain);
		}
	
	
		/// <summary>
		/// Creates the instance.
		/// </summary>
		/// <typeparam name="TProxy">The type of the proxy.</typeparam>
		/// <param name="cctorArgs">The cctor args.</param>
		/// <param name="domain">The domain.</param>
		/// <returns></returns>
		private IProxy<TProxy> CreateInstance<TProxy>(object[] cctorArgs, AppDomain domain)
			where TProxy : MarshalByRefObject
		{
			TProxy proxy = this.CreateInstanceSafely<TProxy>(domain, cctorArgs);

			// proxy is null if creation failed and was logged. The domain is still wrapped, so
			// disposing the result unloads it either way.
			return new DomainProxy<TProxy>(domain, proxy);
		}
	
		/// <summary>
		/// Creates the domain.
		/// </summary>
		/// <typeparam name="TProxy">The type of the proxy.</typeparam>
		/// <param name="name">The name.</param>
		/// <param name="setupInfo">The setup info.</param>
		/// <returns></returns>
		private AppDomain CreateDomain<TProxy>(string name, AppDomainSetup setupInfo) where TProxy : MarshalByRefObject
		{
			// A null name gives "<type>-<random>". Path.GetRandomFileName only keeps names
			// distinct, and uniqueness is not checked.
			var instanceName = name ?? string.Format("{0}-{1}", typeof(TProxy), Path.GetRandomFileName());

            // Passes this domain's evidence, so the new domain is given the same evidence as the
            // current one.
            return AppDomain.CreateDomain(instanceName, AppDomain.CurrentDomain.Evidence, setupInfo);
		}
	
		/// <summary>
		/// Creates the instance safely.
		/// </summary>
		/// <typeparam name="TProxy">The type of the proxy.</typeparam>
		/// <param name="domain">The domain.</param>
		/// <param name="cctorArgs">The cctor args.</param>
		/// <returns></returns>
		private TProxy CreateInstanceSafely<TProxy>(AppDomain domain, object[] cctorArgs) where TProxy : MarshalByRefObject
		{
			try
			{
				return CreateInstanceUnsafe<TProxy>(domain, cctorArgs);
			}
			catch (Exception e)
			{
				// Errors are logged and not thrown, so callers get a proxy whose Instance is null
				// rather than an exception.
				this.Log.Error("Failed to create a domain for " + typeof(TProxy).Name + ".", e);
				return default(TProxy);
			}
		}

		/// <summary>
		/// Creates the instance unsafe.
		/// </summary>
		/// <typeparam name="TProxy">The type of the proxy.</typeparam>
		/// <param name="domain">The domain.</param>
		/// <param name="cctorArgs">The cctor args.</param>
		/// <returns></returns>
		private TProxy CreateInstanceUnsafe<TProxy>(AppDomain domain, object[] cctorArgs) where TProxy : MarshalByRefObject
		{
			Type objType = typeof(TProxy);

			// The type is located by TProxy's own assembly and full name, case-sensitively. The
			// result is a transparent proxy because TProxy is a MarshalByRefObject.
			object instance = domain.CreateInstanceAndUnwrap(objType.Assembly.FullName, objType.FullName, false,
				BindingFlags.CreateInstance, null, cctorArgs, null, null);

			return (TProxy)instance;
		}
	}
}
