namespace Shared
{
	using System;
	using NormeRex.PlugIns;

	/// <summary>
	///     A disposable proxy class.
	/// </summary>
	internal class DomainProxy<TProxy> : IProxy<TProxy>, IDisposable where TProxy : MarshalByRefObject
	{
		/// <summary>
		/// The domain.
		/// </summary>
		private readonly AppDomain domain;

		/// <summary>
		/// The instance.
		/// </summary>
		private readonly TProxy instance;
	
		/// <summary>
		///     Initializes a new instance of the <see cref="DomainProxy{TProxy}" /> class.
		/// </summary>
		/// <param name="domain">
		///     The domain in which the object was created
		///     so we can unload that domain when done.
		/// </param>
		/// <param name="instance">
		///     The instance of the type being wrapped.
		/// </param>
		public DomainProxy(AppDomain domain, TProxy instance)
		{
			// Only the domain is required. instance may be null when creation inside the domain
			// failed.
			if (domain == null)
			{
				throw new ArgumentNullException("domain");
			}

			this.domain = domain;
			this.instance = instance;
		}

		/// <summary>
		/// Gets the domain.
		/// </summary>
		/// <value>
		/// The domain.
		/// </value>
		private AppDomain Domain { get { return this.domain; } }

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>
		/// The instance.
		/// </value>
		public TProxy Instance
		{
			get { return this.instance; }
		}


		/// <summary>
		///     Unloads the domain if there is one.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Runs on both explicit disposal and finalization, and the disposing flag is ignored.
			// A second call unloads an already-unloaded domain, and that exception is swallowed
			// below.
			if (Domain != null)
			{
				this.UnloadDomainSafely();
			}
		}
	
		/// <summary>
		/// Unloads the domain safely.
		/// </summary>
		private void UnloadDomainSafely()
		{
			try
			{
				// Unload throws for a domain that is already unloaded or cannot be unloaded. Any
				// such failure is discarded so that Dispose and the finalizer never throw.
				AppDomain.Unload(Domain);
			}
			catch (Exception)
			{
			}
		}
#region IDisposable Members
	
		/// <summary>
		///     Releases all resources used by this <see cref="DomainProxy{TProxy}" />.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			// The domain has been unloaded, so the finalizer does not need to unload it again.
			GC.SuppressFinalize(this);
		}
	
		/// <summary>
		///     Releases unmanaged resources and performs other cleanup operations before the
		///     <see cref="DomainProxy{TProxy}" /> is reclaimed by garbage collection.
		/// </summary>
		~DomainProxy()
		{
			// If the wrapper is never disposed, the domain stays loaded until this wrapper is
			// finalized.
			this.Dispose(true);
		}
		#endregion
	}
}
